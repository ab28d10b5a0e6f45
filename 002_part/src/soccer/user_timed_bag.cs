using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class user_timed_bag
    {
        public enum status_enum
        {
        }

        [ProtoMember(1)]
        public status_enum status;
    }
}
