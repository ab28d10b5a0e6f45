/*
 * Protobuf request that carries one player id string alongside a nested distance enum.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class referee_request
    {
        public enum distance_enum
        {
        }
    

        [ProtoMember(1)]
        public string player_id;
    }
}
