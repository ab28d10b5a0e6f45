/*
 * Protobuf-net message pairing an initially empty prize_item list with an int progress.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class video_progressive
    {
        [ProtoMember(1)]
        public List<prize_item> prize_list = new List<prize_item>();

        [ProtoMember(2)]
        public int progress;
    }
}
