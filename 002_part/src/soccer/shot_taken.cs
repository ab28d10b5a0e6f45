using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class shot_taken
    {
        public enum distance_enum
        {
        }
    }
}
