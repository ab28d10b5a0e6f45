/*
 * Contract declaring nothing, so its wire form is empty.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class configuration_changed
    {
    }
}
