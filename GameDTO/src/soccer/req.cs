/*
 * Protobuf envelope for one message. It holds a type_enum code, a few scalar fields and one field
 * per kind of payload, each on its own tag. Nothing in the class links type to a payload field, so
 * code that reads an instance has to check type and then read the matching field, expecting the
 * rest to be null or empty. Message fields stay null unless they are sent, while the two lists and
 * stat_data are already set by their initializers. Tags run from 1 to 77, then 201 to 207, then
 * 1801 to 1803. The tag, not the field name, is what goes on the wire.
 */
using System.Collections.Generic;
using System.ComponentModel;
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class req
    {
        /// <summary>
        /// Members take implicit values that count up from BOT_MATCH_END_REQUEST = 1 in the order
        /// they are declared. CREATE_SESSION_REQUEST is 2, USER_INFO_REQUEST is 19,
        /// achievement_reward_response is 20, LEAVE_GAME_QUEUE_REQUEST is 88 and
        /// VIDEO_ADS_END_REQUEST is 107. The wire carries these numbers, so inserting, removing or
        /// reordering a member shifts every later value and breaks agreement with any peer built
        /// from the old order. New members therefore belong at the end.
        /// </summary>
        public enum type_enum
        {
            BOT_MATCH_END_REQUEST = 1,
            CREATE_SESSION_REQUEST,
            END_GAME,
            ENTER_GAME_QUEUE_REQUEST,
            LEADERBOARD_REQUEST,
            PING_REQUEST,
            RESUME_MATCH,
            SEASONAL_ENTRY_REQUEST,
            SEASONAL_LEADERBOARD_COUNTRY_REQUEST,
            SEASONAL_LEADERBOARD_REQUEST,
            SEASONAL_WINNER_REQUEST,
            SEND_CHAT_MESSAGE_REQUEST,
            SET_CUSTOMISATION_REQUEST,
            SET_PLAYER_BACKWRITING_REQUEST,
            SHOT_TAKEN,
            SPECIAL_EVENT_STATUS_REQUEST,
            START_SHOT_ANIMATION_REQUEST,
            TURN_END,
            USER_INFO_REQUEST,
            achievement_reward_response,
            bag_for_seasonal_leaderboard_award,
            bag_response,
            bot_match_reward_response,
            bot_match_start_response,
            career_friend_progress,
            career_reward,
            career_status_update,
            chat_message_notification,
            client_trigger_response,
            collect_free_coins_response,
            cup_event_status_update,
            daily_bonus_trigger_event,
            disconnect,
            enter_game_queue_response,
            extra_time_state_change,
            friend_online_response,
            friends_activity_response,
            game_ended,
            game_started,
            game_starting,
            get_friend_response,
            get_leaderboard_response,
            get_referee_result,
            gift_action_request,
            gift_action_response,
            goalkeeper_outcome,
            lucky_ball_event,
            lucky_shot_update_response,
            match_request,
            match_request_declined,
            match_routine_ready,
            minigame_response,
            multi_server_upgrade_guest_response,
            new_achievement_response,
            new_referee_data,
            new_referee_goalkeeper_data,
            opaque_content_purchase_response,
            open_timed_bag_for_product_response,
            open_timed_bag_for_slot_response,
            opponent_left,
            ping_response,
            purchase_product_response,
            seasonal_leaderboard_country_response,
            seasonal_leaderboard_response,
            seasonal_leaderboard_result,
            server_time_response,
            session_state_data,
            session_token_request,
            shop_card_update,
            shot_outcome,
            shot_taken,
            solid_data,
            solid_network_info,
            spin_response,
            start_timed_bag_for_slot_response,
            time_out,
            turn_start,
            turn_time_out,
            update_client_state,
            update_state,
            user_configuration_changed,
            user_info_response,
            user_info_update,
            validate_transaction_response,
            video_ads_reset_progressive_response,
            video_ads_response,
            video_ads_token_response,
            LEAVE_GAME_QUEUE_REQUEST,
            UPGRADE_GUEST_REQUEST,
            UPDATE_USER_INFO_REQUEST,
            SPIN_REQUEST,
            PURCHASE_PRODUCT_REQUEST,
            OPAQUE_CONTENT_PURCHASE_REQUEST,
            CAREER_SP_END_REQUEST,
            CAREER_INFINITE_MATCHES_REQUEST,
            MINIGAME_REQUEST,
            MINIGAME_RESULT_REQUEST,
            LUCKY_SHOT_UPDATE_REQUEST,
            BUNDLES_STATUS_REQUEST,
            BAG_REQUEST,
            GET_FRIENDS_REQUEST,
            START_TIMED_BAG_FOR_SLOT_REQUEST,
            OPEN_TIMED_BAG_FOR_SLOT_REQUEST,
            OPEN_TIMED_BAG_FOR_PRODUCT_REQUEST,
            COLLECT_FREE_COINS_REQUEST,
            VIDEO_ADS_TOKEN_REQUEST,
            VIDEO_ADS_END_REQUEST
        }

        /// <summary>
        /// This code tells a reader which payload field below to look at. It starts at 0, which
        /// matches no member, until it is assigned or decoded.
        /// </summary>
        [ProtoMember(1)]
        public type_enum type;

        /// <summary>
        /// protobuf-net skips writing a field whose value equals its DefaultValue, and the
        /// initializer sets the same "none", so a message that omits the field decodes back to
        /// "none". If one of the two strings changes without the other, a value equal to the
        /// attribute would be skipped and then decode as the initializer's different string.
        /// </summary>
        [ProtoMember(2), DefaultValue("none")]
        public string stat_data = "none";

        /// <summary>
        /// A float like ping.player_rtt, while pang.opponent_rtt is a double.
        /// </summary>
        [ProtoMember(3)]
        public float rtt_data;

        /// <summary>
        /// Unsigned 64-bit like session_state.server_timestamp, so it cannot hold a negative value.
        /// </summary>
        [ProtoMember(4)]
        public ulong server_timestamp;

        [ProtoMember(5)]
        public string user_info_request_data;

        [ProtoMember(6)]
        public string add_friend_data;

        /// <summary>
        /// Sent as an int rather than a bool, and this class places no range on it.
        /// </summary>
        [ProtoMember(7)]
        public int set_accept_challenges_data;

        /// <summary>
        /// Nothing here ties this slot to the string in equipped_items_data, since each is set on
        /// its own.
        /// </summary>
        [ProtoMember(8)]
        public int equipped_items_slot;

        [ProtoMember(9)]
        public string equipped_items_data;

        [ProtoMember(10)]
        public string new_items_data;

        [ProtoMember(11)]
        public string seasonal_leaderboard_country_code;

        [ProtoMember(12)]
        public achievement_reward_response achievement_reward_response_data;

        [ProtoMember(13)]
        public bag_response bag_response_data;

        [ProtoMember(14)]
        public bot_match_end bot_match_end_data;

        [ProtoMember(15)]
        public bot_match_reward bot_match_reward_data;

        [ProtoMember(16)]
        public bot_match_start bot_match_start_data;

        [ProtoMember(17)]
        public career_friends_progress career_friends_progress_data;

        [ProtoMember(18)]
        public career_reward career_reward_data;

        [ProtoMember(19)]
        public career_status_data career_status_update_data;

        [ProtoMember(20)]
        public chat_message chat_message_data;

        [ProtoMember(21)]
        public chat_message_notification chat_message_notification_data;

        [ProtoMember(22)]
        public client_trigger_response client_trigger_response_data;

        /// <summary>
        /// Field names follow the enum member, but the type name may differ, as with
        /// collect_free_coins_result here or enter_game_queue_result at tag 29. Search by type when
        /// tracing a payload.
        /// </summary>
        [ProtoMember(23)]
        public collect_free_coins_result collect_free_coins_response_data;

        [ProtoMember(24)]
        public configuration_changed configuration_changed_data;

        [ProtoMember(25)]
        public create_session create_session_data;

        [ProtoMember(26)]
        public cup_event_status_data cup_event_status_update_data;

        [ProtoMember(27)]
        public disconnect disconnect_data;

        [ProtoMember(28)]
        public enter_game_queue_request enter_game_queue_request_data;

        [ProtoMember(29)]
        public enter_game_queue_result enter_game_queue_response_data;

        [ProtoMember(30)]
        public extra_time extra_time_data;

        [ProtoMember(31)]
        public friend_online friend_online_data;

        [ProtoMember(32)]
        public friends_activity friends_activity_data;

        [ProtoMember(33)]
        public game_ended game_ended_data;

        [ProtoMember(34)]
        public game_started game_started_data;

        [ProtoMember(35)]
        public game_starting game_starting_data;

        /// <summary>
        /// Unlike most payloads this is a list of friend_info, not a single message. It starts
        /// empty, so a list that was never sent decodes as empty, and decoding into a reused
        /// instance appends to what is already there.
        /// </summary>
        [ProtoMember(36)]
        public List<friend_info> get_friend_response_data = new List<friend_info>();

        [ProtoMember(37)]
        public leaderboard get_leaderboard_response_data;

        [ProtoMember(38)]
        public gift_action gift_action_request_data;

        [ProtoMember(39)]
        public gift_action_result gift_action_response_data;

        [ProtoMember(40)]
        public goalkeeper_outcome goalkeeper_outcome_data;

        [ProtoMember(41)]
        public lucky_ball lucky_ball_data;

        [ProtoMember(42)]
        public lucky_shot lucky_shot_update_response_data;

        [ProtoMember(43)]
        public match_request match_request_data;

        [ProtoMember(44)]
        public match_request_declined match_request_declined_data;

        [ProtoMember(45)]
        public minigame_response minigame_response_data;

        [ProtoMember(46)]
        public minimize_game minimize_game_data;

        [ProtoMember(47)]
        public new_achievement_response new_achievement_response_data;

        /// <summary>
        /// Named with _field rather than _data, like the responses at tags 49 and 64. Renaming a C#
        /// field leaves the wire unchanged, and only a change of tag alters it.
        /// </summary>
        [ProtoMember(48)]
        public open_timed_bag_for_product_response open_timed_bag_for_product_response_field;

        [ProtoMember(49)]
        public open_timed_bag_for_slot_response open_timed_bag_for_slot_response_field;

        /// <summary>
        /// pang_data and ping_data carry the timing messages. Their timestamps are doubles, while
        /// rtt_data above is a float.
        /// </summary>
        [ProtoMember(50)]
        public pang pang_data;

        [ProtoMember(51)]
        public ping ping_data;

        [ProtoMember(52)]
        public purchase_other_result purchase_other_response_data;

        [ProtoMember(53)]
        public purchase_product_result purchase_product_response_data;

        [ProtoMember(54)]
        public referee_request referee_request_data;

        [ProtoMember(55)]
        public referee_request_goalkeeper referee_request_goalkeeper_data;

        [ProtoMember(56)]
        public seasonal_leaderboard_country_result seasonal_leaderboard_country_response_data;

        [ProtoMember(57)]
        public seasonal_leaderboard_response seasonal_leaderboard_response_data;

        [ProtoMember(58)]
        public seasonal_leaderboard_result seasonal_leaderboard_result_data;

        /// <summary>
        /// Carries the full session_state snapshot on tag 59, and like every message field here it
        /// is null unless sent.
        /// </summary>
        [ProtoMember(59)]
        public session_state session_state_data;

        [ProtoMember(60)]
        public shop_cards shop_card_data;

        [ProtoMember(61)]
        public shot_outcome shot_outcome_data;

        [ProtoMember(62)]
        public shot_taken shot_taken_data;

        [ProtoMember(63)]
        public spin_result spin_response_data;

        [ProtoMember(64)]
        public start_timed_bag_for_slot_response start_timed_bag_for_slot_response_field;

        [ProtoMember(65)]
        public time_out time_out_data;

        [ProtoMember(66)]
        public turn_end turn_end_data;

        [ProtoMember(67)]
        public turn_start turn_start_data;

        [ProtoMember(68)]
        public turn_timeout turn_timeout_data;

        [ProtoMember(69)]
        public update_client_state update_client_state_data;

        [ProtoMember(70)]
        public update_state update_state_data;

        [ProtoMember(71)]
        public upgrade_guest_result upgrade_guest_response_data;

        [ProtoMember(72)]
        public user_info_result user_info_response_data;

        /// <summary>
        /// A list like tag 36, so a reused req keeps earlier updates unless the list is cleared
        /// before decoding.
        /// </summary>
        [ProtoMember(73)]
        public List<user_info_update> user_info_update_data = new List<user_info_update>();

        [ProtoMember(74)]
        public validate_transaction_result validate_transaction_response_data;

        [ProtoMember(75)]
        public video_ads_reset_progressive_response video_ads_reset_progressive_response_data;

        [ProtoMember(76)]
        public video_ads_response video_ads_response_data;

        [ProtoMember(77)]
        public video_ads_token_response video_ads_token_response_data;

        /// <summary>
        /// Tags 201 to 207 need a two-byte field key, because the varint key (tag &lt;&lt; 3) |
        /// wire type exceeds 127 once the tag passes 15. Tag 201 with wire type 2 gives 1610, which
        /// takes two bytes.
        /// </summary>
        [ProtoMember(201)]
        public upgrade_guest upgrade_guest_data;

        [ProtoMember(202)]
        public purchase_product purchase_product_data;

        [ProtoMember(203)]
        public purchase_other purchase_other_data;

        [ProtoMember(204)]
        public career_sp_end career_sp_end_data;

        [ProtoMember(205)]
        public minigame_result minigame_result_data;

        [ProtoMember(206)]
        public bundles_status bundles_status_data;

        [ProtoMember(207)]
        public bag_request bag_request_data;

        /// <summary>
        /// Tags 1801 to 1803 still fit a two-byte key, since 1801 &lt;&lt; 3 | 2 is 14410, below
        /// the two-byte varint limit of 16384. Every tag must stay unique within req, so new
        /// payloads need numbers not already used above.
        /// </summary>
        [ProtoMember(1801)]
        public start_timed_bag_for_slot_request start_timed_bag_for_slot_request_data;

        [ProtoMember(1802)]
        public open_timed_bag_for_slot_request open_timed_bag_for_slot_request_data;

        [ProtoMember(1803)]
        public open_timed_bag_for_product_request open_timed_bag_for_product_request_data;
    }
}
