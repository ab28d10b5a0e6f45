using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class timed_bag_info
    {
    }
}
