/*
 * Contract with no members, so its encoded form is empty.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class game_event
    {
    }
}
