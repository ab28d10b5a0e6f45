using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class minimize_game
    {
    }
}
