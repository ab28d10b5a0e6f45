/*
 * Contract with no fields, only two nested enums that declare no values.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class game_timeout_state
    {
        public enum time_enum
        {
        }

        public enum game_state_enum
        {
        }
    }
}
