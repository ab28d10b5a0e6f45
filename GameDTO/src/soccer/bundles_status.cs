/*
 * Message with one repeated integer field of bundle ids, tag 201, which starts empty.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class bundles_status
    {
        [ProtoMember(201)]
        public List<int> bundle_ids = new List<int>();
    }
}
