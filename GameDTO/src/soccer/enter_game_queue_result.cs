/*
 * Message with one result field. Its only named value, SUCCESS, is 1, so 0 is unnamed.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class enter_game_queue_result
    {
        public enum result_enum
        {
            SUCCESS = 1
        }
    

        [ProtoMember(1)]
        public result_enum result;
    }
}
