/*
 * Protobuf-net record of one shot with 35 members: input measurements, screen metrics, vectors for
 * positions and forces, and flags. Tags follow the members' alphabetical name order, from
 * adjust_y_val at 1 to timestamp at 35. A new member therefore needs a fresh tag above 35, and
 * renumbering an existing one changes what older peers read.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class shot_taken
    {
        public enum distance_enum
        {
        }
    

        /// <summary>
        /// Tags 1 to 15 encode with a one-byte key, and tags 16 to 35 with a two-byte key.
        /// </summary>
        [ProtoMember(1)]
        public double adjust_y_val;

        [ProtoMember(2)]
        public int animation_id;

        /// <summary>
        /// Each vector member is a reference and stays null when a received message lacks it.
        /// </summary>
        [ProtoMember(3)]
        public vector auto_aim_offset;

        [ProtoMember(4)]
        public int ball_id;

        [ProtoMember(5)]
        public int ball_level;

        [ProtoMember(6)]
        public int compute_hit_wall;

        [ProtoMember(7)]
        public bool directShot;

        [ProtoMember(8)]
        public distance_enum distance;

        [ProtoMember(9)]
        public float exitAngle;

        [ProtoMember(10)]
        public vector final_target;

        [ProtoMember(11)]
        public bool fireball_active;

        [ProtoMember(12)]
        public float flyingTime;

        [ProtoMember(13)]
        public int game_type;

        [ProtoMember(14)]
        public double input_duration;

        [ProtoMember(15)]
        public vector input_end_pos;

        [ProtoMember(16)]
        public float input_lag;

        [ProtoMember(17)]
        public double input_length;

        [ProtoMember(18)]
        public double input_speed;

        [ProtoMember(19)]
        public vector input_start_pos;

        [ProtoMember(20)]
        public vector last_destination;

        [ProtoMember(21)]
        public vector lateral_force;

        [ProtoMember(22)]
        public double lateral_input;

        [ProtoMember(23)]
        public bool luckyball_active;

        [ProtoMember(24)]
        public vector myResult;

        [ProtoMember(25)]
        public string player_id;

        [ProtoMember(26)]
        public int position_index;

        [ProtoMember(27)]
        public double screen_inches;

        [ProtoMember(28)]
        public vector screen_size;

        [ProtoMember(29)]
        public double screen_to_units;

        [ProtoMember(30)]
        public int speed;

        [ProtoMember(31)]
        public vector start;

        [ProtoMember(32)]
        public float strength;

        [ProtoMember(33)]
        public vector target;

        [ProtoMember(34)]
        public float time_multiplier;

        /// <summary>
        /// Unlike the double input fields, timestamp is a float, which has only 24 bits of
        /// precision.
        /// </summary>
        [ProtoMember(35)]
        public float timestamp;
    }
}
