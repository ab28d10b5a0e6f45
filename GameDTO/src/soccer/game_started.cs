/*
 * Message that opens play. It carries a countdown, the opponent's round-trip time, an unsigned
 * 64-bit server timestamp, the starting player's id, a float target window, a turn timeout and a
 * nested wall_configuration.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class game_started
    {
        [ProtoMember(1)]
        public int countdown;

        [ProtoMember(2)]
        public int opponent_rtt;

        [ProtoMember(3)]
        public ulong server_timestamp;

        [ProtoMember(4)]
        public string starting_player_id;

        [ProtoMember(5)]
        public float target_window;

        [ProtoMember(6)]
        public int turn_timeout;

        [ProtoMember(7)]
        public wall_configuration walls;
    }
}
