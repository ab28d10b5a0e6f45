/*
 * Message with a long secs_to_end_visibility and the visible chapter's id.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class cup_event_visible_data
    {
        [ProtoMember(1)]
        public long secs_to_end_visibility;

        [ProtoMember(2)]
        public int visible_chapter_id;
    }
}
