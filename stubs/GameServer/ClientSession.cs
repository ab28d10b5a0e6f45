// Stands in for the game server's side of one client connection: length-prefixed envelopes in, answers out.
using System;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using Ionic.Zlib;
using ProtoBuf;

namespace GameServerStandIn
{
    /// <summary>
    /// Runs one client's connection: Run reads envelopes, each prefixed with a 32-bit big-endian
    /// length, from the TLS stream, unpacks each one (zlib when compressed) and passes its request
    /// to the lobby until the stream ends or fails, then closes and tells the lobby. Send writes
    /// under a lock so frames from concurrent senders don't interleave, compresses serialized
    /// messages over 80 bytes, and marks the session closed when a write fails.
    /// </summary>
    public sealed class ClientSession
    {
        private const int CompressThreshold = 80;
        private static readonly GameDTO Model = new GameDTO();

        private readonly TcpClient client;
        private readonly SslStream stream;
        private readonly Lobby lobby;
        private readonly object writeLock = new object();
        private volatile bool open = true;

        public UserAccount User;
        public ulong SessionId;
        public Match Match;
        /// <summary>The 1v1 this session ended last, whose reward page's chat and rematch reach its opponent.</summary>
        public Match Ended;
        public float LastRtt;

        public ClientSession(TcpClient client, SslStream stream, Lobby lobby)
        {
            this.client = client;
            this.stream = stream;
            this.lobby = lobby;
        }

        public bool IsOpen
        {
            get { return open; }
        }

        public void Run()
        {
            try
            {
                while (open)
                {
                    soccer.envelope envelope = (soccer.envelope)Model.DeserializeWithLengthPrefix(stream, null, typeof(soccer.envelope), PrefixStyle.Fixed32BigEndian, 0);
                    if (envelope == null)
                    {
                        break;
                    }
                    soccer.req request = Open(envelope);
                    if (request != null)
                    {
                        lobby.Handle(this, request);
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            catch (Exception e)
            {
                Console.WriteLine("GameServer: session error: " + e);
            }
            Close();
            lobby.OnSessionClosed(this);
        }

        public static soccer.req Open(soccer.envelope envelope)
        {
            if (envelope.compression_type == soccer.envelope.compression_type_enum.NONE)
            {
                return envelope.uncompressed_data;
            }
            byte[] data = ZlibStream.UncompressBuffer(envelope.compressed_data);
            using (MemoryStream memory = new MemoryStream(data))
            {
                return (soccer.req)Model.Deserialize(memory, null, typeof(soccer.req));
            }
        }

        public static soccer.envelope Wrap(soccer.req message)
        {
            byte[] buffer;
            using (MemoryStream memory = new MemoryStream())
            {
                Model.Serialize(memory, message);
                buffer = memory.ToArray();
            }
            if (buffer.Length > CompressThreshold)
            {
                return new soccer.envelope
                {
                    compression_type = soccer.envelope.compression_type_enum.ZLIB,
                    compressed_data = ZlibStream.CompressBuffer(buffer),
                    uncompressed_size = buffer.Length,
                };
            }
            return new soccer.envelope
            {
                compression_type = soccer.envelope.compression_type_enum.NONE,
                uncompressed_data = message,
            };
        }

        public void Send(soccer.req message)
        {
            if (!open)
            {
                return;
            }
            soccer.envelope envelope = Wrap(message);
            lock (writeLock)
            {
                try
                {
                    Model.SerializeWithLengthPrefix(stream, envelope, typeof(soccer.envelope), PrefixStyle.Fixed32BigEndian, 0);
                    stream.Flush();
                }
                catch (IOException)
                {
                    open = false;
                }
                catch (ObjectDisposedException)
                {
                    open = false;
                }
            }
        }

        public void Close()
        {
            open = false;
            try
            {
                stream.Close();
            }
            catch (Exception)
            {
            }
            client.Close();
        }
    }
}
