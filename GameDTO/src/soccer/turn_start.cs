/*
 * Protobuf-net message carrying points and shot lists for the player and the opponent, a
 * swap_roles flag, turn_timeout and a wall_configuration. Both lists start empty, so an absent
 * list stays empty rather than null.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class turn_start
    {
        public enum role_type
        {
        }
    

        [ProtoMember(1)]
        public int opponent_points;

        [ProtoMember(2)]
        public List<int> opponent_shots_list = new List<int>();

        [ProtoMember(3)]
        public int player_points;

        [ProtoMember(4)]
        public List<int> player_shots_list = new List<int>();

        [ProtoMember(5)]
        public bool swap_roles;

        [ProtoMember(6)]
        public int turn_timeout;

        /// <summary>
        /// This member is left null when the message carries no walls.
        /// </summary>
        [ProtoMember(7)]
        public wall_configuration walls;
    }
}
