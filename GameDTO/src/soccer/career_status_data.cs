/*
 * Message holding a repeated list of career_stage entries, which is empty by default.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class career_status_data
    {
        [ProtoMember(1)]
        public List<career_stage> stages = new List<career_stage>();
    }
}
