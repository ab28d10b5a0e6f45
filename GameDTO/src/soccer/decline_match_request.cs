/*
 * Contract with no fields; sending it carries only its type.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class decline_match_request
    {
    }
}
