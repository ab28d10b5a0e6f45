/*
 * Protobuf holder for one boolean setting value.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class setting_value
    {
        [ProtoMember(1)]
        public bool bool_value;
    }
}
