/*
 * Builds a fixed lookup table that gives each listed message class and nested enum type a dense
 * integer index, held by a sealed class deriving from protobuf-net's TypeModel. The static
 * constructor fills the table once, before any member of GameDTO is first used or any instance is
 * created, so every reader of the table sees the complete set. Indices run from 0 to 221 without
 * gaps, in the order the Add calls appear, so an index can also serve as a position in an array of
 * the same length. The public parameterless constructor does no work of its own; the only state is
 * this shared static table.
 */
using System;
using System.Collections.Generic;
using soccer;
using ProtoBuf;
using ProtoBuf.Meta;


    public sealed partial class GameDTO : TypeModel
    {    
        /// <summary>
        /// Keyed by Type identity, so two nested types that share a simple name under different
        /// parents are separate keys. The initial capacity of 222 equals the number of entries
        /// added below (indices 0 through 221), so filling the table needs no resize. The readonly
        /// modifier fixes only the reference, not the contents; because the field is private, only
        /// members of GameDTO can reach the dictionary to read or change it.
        /// </summary>
        private static readonly Dictionary<Type, int> knownTypes = new Dictionary<Type, int>(222);
        
        /// <summary>
        /// Creating an instance makes the runtime run the static constructor first if it has not
        /// run yet, so a new model always finds the table filled; this constructor sets no state
        /// itself.
        /// </summary>
        public GameDTO()
        {
        }
        /// <summary>
        /// The runtime runs this once per application domain, before the first access to a static
        /// member or the first instance. Dictionary.Add throws ArgumentException for a key already
        /// present, so listing a type twice does not overwrite its index; the exception escapes the
        /// type initializer, and every later use of GameDTO then fails with a
        /// TypeInitializationException.
        /// </summary>
        static GameDTO()
        {
            // Each index equals the number of Add calls before it, so req maps to 0 and, for
            // example, typeof(ping) maps to 11 because eleven entries precede it. A new type keeps
            // the run dense only if it takes the next unused number, 222, and the capacity above
            // is raised to match.
            knownTypes.Add(typeof(req), 0);
            knownTypes.Add(typeof(envelope), 1);
            // Nested enums are registered as types in their own right: req.type_enum sits between
            // two top-level message classes at index 2, so the table does not keep enums apart
            // from messages by index range.
            knownTypes.Add(typeof(req.type_enum), 2);
            knownTypes.Add(typeof(create_session), 3);
            knownTypes.Add(typeof(session_state), 4);
            knownTypes.Add(typeof(enter_game_queue_request), 5);
            knownTypes.Add(typeof(game_starting), 6);
            knownTypes.Add(typeof(game_ended), 7);
            knownTypes.Add(typeof(disconnect), 8);
            knownTypes.Add(typeof(shot_taken), 9);
            knownTypes.Add(typeof(shot_outcome), 10);
            knownTypes.Add(typeof(ping), 11);
            knownTypes.Add(typeof(pang), 12);
            knownTypes.Add(typeof(user_info_result), 13);
            knownTypes.Add(typeof(configuration_changed), 14);
            knownTypes.Add(typeof(enter_game_queue_result), 15);
            knownTypes.Add(typeof(tournament_state), 16);
            knownTypes.Add(typeof(request_match), 17);
            knownTypes.Add(typeof(match_request), 18);
            knownTypes.Add(typeof(friend_info), 19);
            knownTypes.Add(typeof(chat_message), 20);
            knownTypes.Add(typeof(chat_message_notification), 21);
            knownTypes.Add(typeof(user_info_update), 22);
            knownTypes.Add(typeof(collect_free_coins_result), 23);
            knownTypes.Add(typeof(validate_transaction), 24);
            knownTypes.Add(typeof(validate_transaction_result), 25);
            knownTypes.Add(typeof(purchase_product), 26);
            knownTypes.Add(typeof(purchase_product_result), 27);
            knownTypes.Add(typeof(upgrade_guest), 28);
            knownTypes.Add(typeof(upgrade_guest_result), 29);
            knownTypes.Add(typeof(match_request_declined), 30);
            knownTypes.Add(typeof(decline_match_request), 31);
            knownTypes.Add(typeof(searched_user_info), 32);
            knownTypes.Add(typeof(spin_result), 33);
            knownTypes.Add(typeof(offline_game_report), 34);
            knownTypes.Add(typeof(referee_request), 35);
            knownTypes.Add(typeof(referee_response), 36);
            knownTypes.Add(typeof(referee_field_ready_request), 37);
            knownTypes.Add(typeof(game_started), 38);
            knownTypes.Add(typeof(tournament_event), 39);
            knownTypes.Add(typeof(tournament_queue_progress), 40);
            knownTypes.Add(typeof(mission_progress_request), 41);
            knownTypes.Add(typeof(mission_progress), 42);
            knownTypes.Add(typeof(ab_test_info), 43);
            knownTypes.Add(typeof(gift_action), 44);
            knownTypes.Add(typeof(gift_action_result), 45);
            knownTypes.Add(typeof(shot_setup), 46);
            knownTypes.Add(typeof(turn_start), 47);
            knownTypes.Add(typeof(turn_end), 48);
            knownTypes.Add(typeof(turn_timeout), 49);
            knownTypes.Add(typeof(extra_time), 50);
            knownTypes.Add(typeof(bot_match_reward), 51);
            knownTypes.Add(typeof(bot_match_end), 52);
            knownTypes.Add(typeof(bag_request), 53);
            knownTypes.Add(typeof(bag_response), 54);
            knownTypes.Add(typeof(bot_match_start), 55);
            knownTypes.Add(typeof(minimize_game), 56);
            knownTypes.Add(typeof(tutorial_shown), 57);
            knownTypes.Add(typeof(leaderboard), 58);
            knownTypes.Add(typeof(leaderboard_result_info_list), 59);
            knownTypes.Add(typeof(bot_timer_start), 60);
            knownTypes.Add(typeof(game_timeout_state), 61);
            knownTypes.Add(typeof(time_out), 62);
            knownTypes.Add(typeof(locale_info), 63);
            knownTypes.Add(typeof(update_state), 64);
            knownTypes.Add(typeof(update_client_state), 65);
            knownTypes.Add(typeof(goalkeeper_outcome), 66);
            knownTypes.Add(typeof(lucky_ball), 67);
            knownTypes.Add(typeof(friend_online), 68);
            knownTypes.Add(typeof(update_settings_request), 69);
            knownTypes.Add(typeof(career_status_data), 70);
            knownTypes.Add(typeof(career_sp_request), 71);
            knownTypes.Add(typeof(career_reward), 72);
            knownTypes.Add(typeof(career_friends_progress), 73);
            knownTypes.Add(typeof(career_sp_end), 74);
            knownTypes.Add(typeof(friends_activity), 75);
            knownTypes.Add(typeof(purchase_other), 76);
            knownTypes.Add(typeof(purchase_other_result), 77);
            knownTypes.Add(typeof(open_timed_bag_for_product_request), 78);
            knownTypes.Add(typeof(open_timed_bag_for_product_response), 79);
            knownTypes.Add(typeof(start_timed_bag_for_slot_request), 80);
            knownTypes.Add(typeof(start_timed_bag_for_slot_response), 81);
            knownTypes.Add(typeof(open_timed_bag_for_slot_request), 82);
            knownTypes.Add(typeof(open_timed_bag_for_slot_response), 83);
            knownTypes.Add(typeof(shop_cards), 84);
            knownTypes.Add(typeof(ads_reward_token), 85);
            knownTypes.Add(typeof(ads_reward_token_origin), 86);
            knownTypes.Add(typeof(bundles_status), 87);
            knownTypes.Add(typeof(new_achievement_response), 88);
            knownTypes.Add(typeof(achievement_reward_response), 89);
            knownTypes.Add(typeof(referee_request_goalkeeper), 90);
            knownTypes.Add(typeof(cup_event_status_data), 91);
            knownTypes.Add(typeof(seasonal_leaderboard_response), 92);
            knownTypes.Add(typeof(seasonal_leaderboard_country_result), 93);
            knownTypes.Add(typeof(seasonal_leaderboard_result), 94);
            knownTypes.Add(typeof(update_counter), 95);
            knownTypes.Add(typeof(video_ads), 96);
            knownTypes.Add(typeof(video_ads_response), 97);
            knownTypes.Add(typeof(video_ads_reset_progressive_request), 98);
            knownTypes.Add(typeof(video_ads_reset_progressive_response), 99);
            knownTypes.Add(typeof(client_trigger_request), 100);
            knownTypes.Add(typeof(client_trigger_response), 101);
            knownTypes.Add(typeof(minigame_response), 102);
            knownTypes.Add(typeof(minigame_result), 103);
            knownTypes.Add(typeof(lucky_shot), 104);
            knownTypes.Add(typeof(video_ads_token_request), 105);
            knownTypes.Add(typeof(video_ads_token_response), 106);
            knownTypes.Add(typeof(video_ads_end_request), 107);
            knownTypes.Add(typeof(video_ads_timeout), 108);
            // Here the run of top-level messages that ended at video_ads_timeout (108) gives way
            // to nested enums and supporting classes, starting at 109; from this point on both
            // kinds are interleaved, in no alphabetical order.
            knownTypes.Add(typeof(envelope.compression_type_enum), 109);
            knownTypes.Add(typeof(create_session.realm_enum), 110);
            knownTypes.Add(typeof(login_context), 111);
            knownTypes.Add(typeof(session_state.current_game_state_enum), 112);
            knownTypes.Add(typeof(free_coins_bonus), 113);
            knownTypes.Add(typeof(product_info), 114);
            knownTypes.Add(typeof(tier_info), 115);
            knownTypes.Add(typeof(referral_reward_info), 116);
            knownTypes.Add(typeof(mission_timings), 117);
            knownTypes.Add(typeof(bonus_info), 118);
            knownTypes.Add(typeof(ongoing_game), 119);
            knownTypes.Add(typeof(gifting_exchange), 120);
            knownTypes.Add(typeof(free_gift), 121);
            knownTypes.Add(typeof(customization_info), 122);
            knownTypes.Add(typeof(session_state.daily_bonus_enum), 123);
            knownTypes.Add(typeof(abtest_registration), 124);
            knownTypes.Add(typeof(setting), 125);
            knownTypes.Add(typeof(user_timed_bag), 126);
            knownTypes.Add(typeof(seasonal_leaderboard_registration), 127);
            knownTypes.Add(typeof(cup_event_visible_data), 128);
            // A class and its nested enums get unrelated indices: subsystem_auth_token is 129
            // while subsystem_auth_token.subsystem_type is 209, so no nested type's index can be
            // worked out from its parent's.
            knownTypes.Add(typeof(subsystem_auth_token), 129);
            knownTypes.Add(typeof(kv_map), 130);
            knownTypes.Add(typeof(content_management_system_registration), 131);
            knownTypes.Add(typeof(cup_event_wrapped_data), 132);
            knownTypes.Add(typeof(enter_game_queue_request.game_type_enum), 133);
            knownTypes.Add(typeof(player_customization), 134);
            knownTypes.Add(typeof(game_metadata), 135);
            // game_ended.type_enum (136) and req.type_enum (2) share a simple name but are
            // different nested types, so each needs and has its own Add line; a lookup with one
            // never returns the other's index.
            knownTypes.Add(typeof(game_ended.type_enum), 136);
            knownTypes.Add(typeof(engagement_bonus), 137);
            knownTypes.Add(typeof(mission_progress_update), 138);
            knownTypes.Add(typeof(player_passed), 139);
            knownTypes.Add(typeof(timed_bag_info), 140);
            knownTypes.Add(typeof(disconnect.reason_enum), 141);
            knownTypes.Add(typeof(vector), 142);
            knownTypes.Add(typeof(shot_taken.distance_enum), 143);
            knownTypes.Add(typeof(shot_outcome.type_enum), 144);
            knownTypes.Add(typeof(shot_outcome.target_type_enum), 145);
            knownTypes.Add(typeof(shot_outcome.target_part_enum), 146);
            knownTypes.Add(typeof(user_info_result.result_enum), 147);
            knownTypes.Add(typeof(user_data), 148);
            knownTypes.Add(typeof(configuration_change), 149);
            knownTypes.Add(typeof(enter_game_queue_result.result_enum), 150);
            knownTypes.Add(typeof(match_data), 151);
            knownTypes.Add(typeof(user_info_update.type_enum), 152);
            knownTypes.Add(typeof(user_info_update.origin_enum), 153);
            knownTypes.Add(typeof(validate_transaction.payment_plaform_enum), 154);
            knownTypes.Add(typeof(validate_transaction_result.result_enum), 155);
            knownTypes.Add(typeof(purchase_product_result.result_enum), 156);
            knownTypes.Add(typeof(upgrade_guest_result.result_enum), 157);
            knownTypes.Add(typeof(spin_result.result_enum), 158);
            knownTypes.Add(typeof(item_won), 159);
            knownTypes.Add(typeof(offline_game_report.type_enum), 160);
            knownTypes.Add(typeof(referee_request.distance_enum), 161);
            knownTypes.Add(typeof(referee_field_ready_request.game_type_enum), 162);
            knownTypes.Add(typeof(wall_configuration), 163);
            knownTypes.Add(typeof(game_event), 164);
            knownTypes.Add(typeof(user_mission_progress), 165);
            knownTypes.Add(typeof(gift_action_type), 166);
            knownTypes.Add(typeof(gifting_exchange_party), 167);
            knownTypes.Add(typeof(gift_action_result.status_type), 168);
            knownTypes.Add(typeof(position), 169);
            knownTypes.Add(typeof(turn_start.role_type), 170);
            knownTypes.Add(typeof(turn_end.turn_end_type), 171);
            knownTypes.Add(typeof(bag_request.bag_type), 172);
            knownTypes.Add(typeof(bag_request.page_type), 173);
            knownTypes.Add(typeof(leaderboard_entry), 174);
            knownTypes.Add(typeof(leaderboard_award), 175);
            knownTypes.Add(typeof(leaderboard_result), 176);
            knownTypes.Add(typeof(game_timeout_state.time_enum), 177);
            knownTypes.Add(typeof(game_timeout_state.game_state_enum), 178);
            knownTypes.Add(typeof(target), 179);
            knownTypes.Add(typeof(career_stage), 180);
            knownTypes.Add(typeof(friend_progress), 181);
            knownTypes.Add(typeof(friend_challenge), 182);
            knownTypes.Add(typeof(purchase_other_result.result_enum), 183);
            knownTypes.Add(typeof(open_timed_bag_for_product_response.result_enum), 184);
            knownTypes.Add(typeof(start_timed_bag_for_slot_response.result_enum), 185);
            knownTypes.Add(typeof(open_timed_bag_for_slot_response.result_enum), 186);
            knownTypes.Add(typeof(shop_card), 187);
            knownTypes.Add(typeof(ads_reward), 188);
            knownTypes.Add(typeof(ads_reward_token.result_enum), 189);
            knownTypes.Add(typeof(ads_reward_token_origin.ads_reward_origin_enum), 190);
            knownTypes.Add(typeof(new_achievement_response.status_type), 191);
            knownTypes.Add(typeof(achievement_reward_response.status_type), 192);
            knownTypes.Add(typeof(leaderboard_country_entry), 193);
            knownTypes.Add(typeof(video_progressive), 194);
            knownTypes.Add(typeof(video_cooldown), 195);
            // Three nested types named placement_id and two named video_result_id get five
            // distinct indices, 196 through 200, because the key is the full nested Type and not
            // its simple name.
            knownTypes.Add(typeof(video_ads_response.video_result_id), 196);
            knownTypes.Add(typeof(video_ads_response.placement_id), 197);
            knownTypes.Add(typeof(video_ads_reset_progressive_request.placement_id), 198);
            knownTypes.Add(typeof(video_ads_reset_progressive_response.video_result_id), 199);
            knownTypes.Add(typeof(video_ads_reset_progressive_response.placement_id), 200);
            knownTypes.Add(typeof(minigame_response.result_enum), 201);
            knownTypes.Add(typeof(login_context.type_entry), 202);
            knownTypes.Add(typeof(login_context.notification_type), 203);
            knownTypes.Add(typeof(bonus_info.origin_enum), 204);
            knownTypes.Add(typeof(bonus_info.type_enum), 205);
            knownTypes.Add(typeof(setting.setting_enum), 206);
            knownTypes.Add(typeof(setting_value), 207);
            knownTypes.Add(typeof(user_timed_bag.status_enum), 208);
            knownTypes.Add(typeof(subsystem_auth_token.subsystem_type), 209);
            knownTypes.Add(typeof(game_metadata.game_type_enum), 210);
            knownTypes.Add(typeof(game_metadata.tournament_progress_enum), 211);
            knownTypes.Add(typeof(mission_progress_update.objective_type_enum), 212);
            knownTypes.Add(typeof(player_passed.leaderboard_type), 213);
            knownTypes.Add(typeof(ab_test_group_value), 214);
            knownTypes.Add(typeof(match_data.state_enum), 215);
            knownTypes.Add(typeof(leaderboard_award.result_type), 216);
            knownTypes.Add(typeof(leaderboard_result.result_type), 217);
            knownTypes.Add(typeof(target.type_enum), 218);
            knownTypes.Add(typeof(target.class_enum), 219);
            knownTypes.Add(typeof(ads_reward.type_enum), 220);
            // prize_item takes the last index, 221, so the table ends with exactly 222 entries,
            // the capacity given to the dictionary; a type with no Add line here has no entry, and
            // an indexer lookup for it throws KeyNotFoundException while TryGetValue returns
            // false.
            knownTypes.Add(typeof(prize_item), 221);
        }


    }
