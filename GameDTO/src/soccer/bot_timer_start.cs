/*
 * Empty contract with no fields; it serializes to nothing but its type.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class bot_timer_start
    {
    }
}
