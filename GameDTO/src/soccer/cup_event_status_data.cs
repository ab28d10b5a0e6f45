/*
 * Protobuf-net snapshot of a cup event's state. It holds the allowed tiers, the attempt count,
 * lives and whether they can be refilled, chapter and stage positions, a custom fee and prize,
 * ticket and playing flags, several second-based countdowns, a start level and a winnings count
 * list. Absent scalars read as 0 or false.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class cup_event_status_data
    {
        /// <summary>
        /// Repeated field; it stays an empty list when absent.
        /// </summary>
        [ProtoMember(1)]
        public List<int> allowed_tier_ids = new List<int>();

        [ProtoMember(2)]
        public int attempt_count;

        [ProtoMember(3)]
        public bool can_refill_life;

        [ProtoMember(4)]
        public int current_chapter_id;

        [ProtoMember(5)]
        public int current_stage_id;

        [ProtoMember(6)]
        public int custom_fee;

        [ProtoMember(7)]
        public int custom_prize;

        [ProtoMember(8)]
        public bool free_ticket_available;

        [ProtoMember(9)]
        public bool is_playing;

        [ProtoMember(10)]
        public int lives;

        [ProtoMember(11)]
        public int max_stage_id;

        [ProtoMember(12)]
        public int previous_stage_id;

        /// <summary>
        /// The six secs_to_ fields are 64-bit longs counted in seconds, and an absent one reads as
        /// 0.
        /// </summary>
        [ProtoMember(13)]
        public long secs_to_coming_soon;

        [ProtoMember(14)]
        public long secs_to_end;

        [ProtoMember(15)]
        public long secs_to_end_session;

        [ProtoMember(16)]
        public long secs_to_last_continue;

        [ProtoMember(17)]
        public long secs_to_start;

        [ProtoMember(18)]
        public long secs_to_ui_end;

        [ProtoMember(19)]
        public int start_level;

        /// <summary>
        /// Repeated integers; the list stays empty when the message has none.
        /// </summary>
        [ProtoMember(20)]
        public List<int> winnings_count = new List<int>();
    }
}
