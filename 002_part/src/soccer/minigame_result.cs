using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class minigame_result
    {
    }
}
