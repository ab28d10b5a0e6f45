using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class player_customization
    {
    }
}
