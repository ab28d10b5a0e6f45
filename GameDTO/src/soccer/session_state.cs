/*
 * Protobuf snapshot of a user's session. It covers identity and tokens, currencies, level and xp,
 * career, cup, leaderboard and seasonal data, shop, products, timed bags, settings, server
 * properties and customization. Every list starts empty and every message field stays null until
 * decoded, so readers can iterate lists directly but must null-check sub-messages. Tags run from 1
 * to 49 with no gaps, and keeping them unchanged keeps data that was already encoded readable.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class session_state
    {
        public enum current_game_state_enum
        {
        }

        public enum daily_bonus_enum
        {
        }
    

        /// <summary>
        /// achievements and achievements_to_collect are plain int id lists, and nothing here keeps
        /// them apart or free of duplicates.
        /// </summary>
        [ProtoMember(1)]
        public List<int> achievements = new List<int>();

        [ProtoMember(2)]
        public List<int> achievements_to_collect = new List<int>();

        /// <summary>
        /// alternate_token sits beside authentication_token, and using_alternate_token at tag 46 is
        /// a separate flag that this class never checks against either string.
        /// </summary>
        [ProtoMember(3)]
        public string alternate_token;

        [ProtoMember(4)]
        public string authentication_token;

        [ProtoMember(5)]
        public career_status_data career_status;

        /// <summary>
        /// Unsigned, as is session_id. seconds_to_competition_end is a float, so near 1,000,000
        /// seconds the step between values is 0.0625.
        /// </summary>
        [ProtoMember(6)]
        public uint competition_id;

        [ProtoMember(7)]
        public string country_code;

        [ProtoMember(8)]
        public List<cup_event_wrapped_data> cup_event_status_list = new List<cup_event_wrapped_data>();

        [ProtoMember(9)]
        public cup_event_visible_data cup_event_visibility;

        [ProtoMember(10)]
        public int current_league;

        /// <summary>
        /// A signed 64-bit count, sent next to daily_bonus_type, which travels as a raw integer.
        /// </summary>
        [ProtoMember(11)]
        public long daily_bonus_quantity;

        [ProtoMember(12)]
        public daily_bonus_enum daily_bonus_type;

        [ProtoMember(13)]
        public user_info_update facebook_bonus;

        [ProtoMember(14)]
        public List<referral_reward_info> facebook_referral_rewards = new List<referral_reward_info>();

        [ProtoMember(15)]
        public free_coins_bonus free_coins_bonus;

        [ProtoMember(16)]
        public bool is_client_update_available;

        [ProtoMember(17)]
        public bool is_paying_customer;

        [ProtoMember(18)]
        public int latest_configuration;

        [ProtoMember(19)]
        public leaderboard_result_info_list leaderboard_result_data;

        [ProtoMember(20)]
        public lucky_shot lucky_shot_status;

        [ProtoMember(21)]
        public List<product_info> products = new List<product_info>();

        [ProtoMember(22)]
        public List<product_info> purchase_history = new List<product_info>();

        [ProtoMember(23)]
        public bool rate_it_enabled;

        [ProtoMember(24)]
        public seasonal_leaderboard_registration seasonal_leaderboard_registration_data;

        [ProtoMember(25)]
        public seasonal_leaderboard_result seasonal_leaderboard_result_data;

        [ProtoMember(26)]
        public float seconds_to_competition_end;

        [ProtoMember(27)]
        public long secs_until_next_free_bonus_spin;

        /// <summary>
        /// Because this is a list of kv_map rather than a dictionary, it can hold the same key
        /// twice, and nothing here chooses between the two entries. user_kv_map at tag 42 behaves
        /// the same way.
        /// </summary>
        [ProtoMember(28)]
        public List<kv_map> server_props = new List<kv_map>();

        /// <summary>
        /// Unsigned 64-bit like req.server_timestamp.
        /// </summary>
        [ProtoMember(29)]
        public ulong server_timestamp;

        [ProtoMember(30)]
        public ulong session_id;

        [ProtoMember(31)]
        public List<setting> settings = new List<setting>();

        [ProtoMember(32)]
        public shop_cards shop_card_data;

        [ProtoMember(33)]
        public List<subsystem_auth_token> subsystem_auth_token_data = new List<subsystem_auth_token>();

        [ProtoMember(34)]
        public List<tier_info> tier_population = new List<tier_info>();

        [ProtoMember(35)]
        public tutorial_shown tutorial_data;

        [ProtoMember(36)]
        public user_info_update upgrade_bonus;

        [ProtoMember(37)]
        public List<ab_test_info> user_abtests = new List<ab_test_info>();

        /// <summary>
        /// user_bucks and user_coins are unsigned 64-bit. Subtracting below zero in C# wraps to a
        /// huge value unless it runs in a checked context.
        /// </summary>
        [ProtoMember(38)]
        public ulong user_bucks;

        [ProtoMember(39)]
        public ulong user_coins;

        [ProtoMember(40)]
        public string user_display_name;

        [ProtoMember(41)]
        public string user_id;

        [ProtoMember(42)]
        public List<kv_map> user_kv_map = new List<kv_map>();

        [ProtoMember(43)]
        public int user_level;

        [ProtoMember(44)]
        public List<user_timed_bag> user_timed_bags = new List<user_timed_bag>();

        [ProtoMember(45)]
        public int user_xp;

        [ProtoMember(46)]
        public bool using_alternate_token;

        [ProtoMember(47)]
        public video_ads video_ads_status;

        /// <summary>
        /// player_back_writing and player_customization share the player_customization type, and
        /// only tags 48 and 49 tell them apart.
        /// </summary>
        [ProtoMember(48)]
        public player_customization player_back_writing;

        [ProtoMember(49)]
        public player_customization player_customization;
    }
}
