/*
 * Protobuf flag, on tag 201, that says whether the game is minimized.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class minimize_game
    {
        [ProtoMember(201)]
        public bool minimized;
    }
}
