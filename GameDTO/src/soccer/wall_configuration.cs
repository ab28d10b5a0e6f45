/*
 * Protobuf-net message holding a list of int configuration values, a float displacement and speed,
 * an int position and a double spawn_time.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class wall_configuration
    {
        [ProtoMember(1)]
        public List<int> configuration = new List<int>();

        [ProtoMember(2)]
        public float displacement;

        [ProtoMember(3)]
        public int position;

        [ProtoMember(4)]
        public double spawn_time;

        [ProtoMember(5)]
        public float speed;
    }
}
