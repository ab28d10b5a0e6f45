/*
 * Message with a compression type of NONE or ZLIB, a req message field, a compressed byte array
 * and an integer uncompressed size.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class envelope
    {
        public enum compression_type_enum
        {
            NONE,
            ZLIB
        }

        [ProtoMember(1)]
        public compression_type_enum compression_type;

        [ProtoMember(2)]
        public req uncompressed_data;

        [ProtoMember(3)]
        public byte[] compressed_data;

        [ProtoMember(4)]
        public int uncompressed_size;
    }
}
