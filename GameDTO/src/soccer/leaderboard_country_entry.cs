/*
 * Protobuf row that ranks a country code with an unsigned rank and signed winnings.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class leaderboard_country_entry
    {
        [ProtoMember(1)]
        public string country_code;

        [ProtoMember(2)]
        public uint rank;

        [ProtoMember(3)]
        public int winnings;
    }
}
