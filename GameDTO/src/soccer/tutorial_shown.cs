/*
 * Protobuf-net message holding an initially empty list of completed state ints and an index.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class tutorial_shown
    {
        [ProtoMember(1)]
        public List<int> completed_states = new List<int>();

        [ProtoMember(2)]
        public int index;
    }
}
