/*
 * Protobuf row for one player on a leaderboard, holding identity, country, league, level, rank and
 * winnings.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class leaderboard_entry
    {
        [ProtoMember(1)]
        public string country_code;

        [ProtoMember(2)]
        public string display_name;

        [ProtoMember(3)]
        public string facebook_id;

        [ProtoMember(4)]
        public uint league;

        [ProtoMember(5)]
        public int level;

        [ProtoMember(6)]
        public uint rank;

        [ProtoMember(7)]
        public string user_id;

        /// <summary>
        /// This is unsigned 64-bit, unlike the int winnings in leaderboard_country_entry, so values
        /// above int.MaxValue fit here.
        /// </summary>
        [ProtoMember(8)]
        public ulong winnings;
    }
}
