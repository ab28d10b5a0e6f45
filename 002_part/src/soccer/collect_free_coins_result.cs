using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class collect_free_coins_result
    {
    }
}
