using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class purchase_other
    {
    }
}
