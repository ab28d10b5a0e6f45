/*
 * Message for starting a bot match. It holds strings for the id, motivation, type and weather
 * condition plus an integer position pattern; absent strings stay null.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class bot_match_start
    {
        [ProtoMember(1)]
        public string match_id;

        [ProtoMember(2)]
        public string motivation;

        [ProtoMember(3)]
        public int position_pattern;

        [ProtoMember(4)]
        public string type;

        [ProtoMember(5)]
        public string weather_condition;
    }
}
