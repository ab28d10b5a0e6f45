using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class leaderboard_entry
    {
    }
}
