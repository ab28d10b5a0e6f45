using System;
using System.Text;

class Envelope
{
    /// <summary>
    /// The threshold is compared with the character count, not the byte count, so multi-byte text
    /// can exceed 90 bytes and still be sent uncompressed.
    /// </summary>
    private const int PACKET_COMPRESS_TRESHOLD = 90;

    public byte[] AddEnvelope(string requestString)
    {
        byte[] requestBytes = Encoding.UTF8.GetBytes(requestString);

        // Compress the packet if it's long enough
        if (requestString.Length > PACKET_COMPRESS_TRESHOLD)
        {
            byte[] compressedRequestBytes = Ionic.Zlib.ZlibStream.CompressBuffer(requestBytes);
            return compressedRequestBytes;
        }
        else
        {
            return requestBytes;
        }
    }

    public string RemoveEnvelope(byte[] bytes)
    {
        try
        {
            // Try uncompressing the bytes
            byte[] uncompressedBytes = Ionic.Zlib.ZlibStream.UncompressBuffer(bytes);
            return Encoding.UTF8.GetString(uncompressedBytes);
        }
        catch (Exception)
        {
            // Buffer is not compressed, just return as utf-8 text
            return Encoding.UTF8.GetString(bytes);
        }
    }
}
