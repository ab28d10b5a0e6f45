/*
 * Message whose only serialized field is bag_category, under tag 201. Its two nested enums declare
 * no values.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class bag_request
    {
        public enum bag_type
        {
        }

        public enum page_type
        {
        }

        [ProtoMember(201)]
        public string bag_category;
    }
}
