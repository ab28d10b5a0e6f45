using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class leaderboard_result_info_list
    {
    }
}
