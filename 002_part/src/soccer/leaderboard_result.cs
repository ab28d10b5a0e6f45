using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class leaderboard_result
    {
        public enum result_type
        {
            WORLD = 1,
            COUNTRY,
            FRIENDS,
            LEAGUE
        }

        [ProtoMember(1)]
        public result_type type;
    }
}
