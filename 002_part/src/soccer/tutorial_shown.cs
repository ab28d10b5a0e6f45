using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class tutorial_shown
    {
    }
}
