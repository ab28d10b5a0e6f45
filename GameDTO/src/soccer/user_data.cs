/*
 * Protobuf-net record of a user's profile and counters. Its 25 members are tagged 1 to 25 in
 * alphabetical name order, and cups is its only list. Tags 16 to 25 take two-byte keys, while tags
 * 1 to 15 take one byte.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class user_data
    {
        /// <summary>
        /// A string member that is absent from a received message stays null.
        /// </summary>
        [ProtoMember(1)]
        public string best_ad;

        [ProtoMember(2)]
        public int best_rank_country;

        [ProtoMember(3)]
        public int best_rank_global;

        [ProtoMember(4)]
        public string best_shots;

        [ProtoMember(5)]
        public int best_win_streak;

        [ProtoMember(6)]
        public int career_stage;

        [ProtoMember(7)]
        public int career_stars;

        [ProtoMember(8)]
        public string country_code;

        /// <summary>
        /// This list starts empty, so a message without cups still yields an empty list rather than
        /// null.
        /// </summary>
        [ProtoMember(9)]
        public List<product_info> cups = new List<product_info>();

        [ProtoMember(10)]
        public string display_name;

        [ProtoMember(11)]
        public string equipped_ball;

        [ProtoMember(12)]
        public int equipped_ball_level;

        [ProtoMember(13)]
        public int games_played;

        [ProtoMember(14)]
        public int games_won;

        [ProtoMember(15)]
        public int goals_scored;

        [ProtoMember(16)]
        public string latest_achievements;

        /// <summary>
        /// league is a uint and total_winnings a ulong, so neither can hold a negative value.
        /// </summary>
        [ProtoMember(17)]
        public uint league;

        [ProtoMember(18)]
        public int level;

        [ProtoMember(19)]
        public int loss_streak;

        [ProtoMember(20)]
        public ulong total_winnings;

        [ProtoMember(21)]
        public int tournaments_played;

        [ProtoMember(22)]
        public int tournaments_won;

        [ProtoMember(23)]
        public string user_id;

        [ProtoMember(24)]
        public int win_streak;

        [ProtoMember(25)]
        public int xp;
    }
}
