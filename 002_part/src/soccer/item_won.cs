using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class item_won
    {
    }
}
