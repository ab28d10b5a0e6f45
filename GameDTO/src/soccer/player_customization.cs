/*
 * Protobuf list of equipped customization_info items. It starts empty, so decoding only appends to
 * it.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class player_customization
    {
        [ProtoMember(1)]
        public List<customization_info> equipped_items = new List<customization_info>();
    }
}
