/*
 * Contract declaring no fields, so it serializes as empty.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class friend_progress
    {
    }
}
