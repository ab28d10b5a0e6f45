/*
 * Message sent before a match with its metadata, duration and id. It also carries the opponent's
 * customizations, client version, name, id and level, plus a position pattern, a random seed, a
 * list of trick ids and an integer user id.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class game_starting
    {
        [ProtoMember(1)]
        public game_metadata game_metadata;

        [ProtoMember(2)]
        public int match_duration;

        [ProtoMember(3)]
        public string match_id;

        [ProtoMember(4)]
        public player_customization opponent_back_writing;

        [ProtoMember(5)]
        public string opponent_client_version;

        [ProtoMember(6)]
        public player_customization opponent_customization;

        [ProtoMember(7)]
        public string opponent_display_name;

        [ProtoMember(8)]
        public string opponent_id;

        [ProtoMember(9)]
        public int opponent_level;

        [ProtoMember(10)]
        public int position_pattern;

        [ProtoMember(11)]
        public int random_seed;

        /// <summary>
        /// Repeated integers; the list stays empty when the message has none.
        /// </summary>
        [ProtoMember(12)]
        public List<int> tricks_list = new List<int>();

        /// <summary>
        /// An int here, while opponent_id is a string.
        /// </summary>
        [ProtoMember(13)]
        public int user_id;
    }
}
