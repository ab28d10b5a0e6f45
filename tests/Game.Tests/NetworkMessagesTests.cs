/*
 * Checks the game's protobuf wire format through the generated GameDTO model. A req is wrapped by
 * ServerConnection's private envelope methods, called by reflection on an instance created without
 * running its constructor, written with a 4-byte big-endian length prefix, read back and
 * unwrapped. Nested enum fields are decoded both through the model and through GameDTO's private
 * static reader methods. The string Envelope class is checked to compress only past a length
 * threshold.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using ProtoBuf;
using soccer;
using Xunit;

public class NetworkMessagesTests
{
    private readonly GameDTO model = new GameDTO();

    [Theory]
    [InlineData(10, envelope.compression_type_enum.NONE)]
    [InlineData(200, envelope.compression_type_enum.ZLIB)]
    public void RequestGoesThroughEnvelopeAndBack(int idLength, envelope.compression_type_enum expected)
    {
        // A 10-character id keeps the envelope uncompressed (NONE), while a 200-character one
        // makes it long enough to be sent as ZLIB.
        var request = new req
        {
            type = req.type_enum.USER_INFO_REQUEST,
            user_info_request_data = new string('u', idLength),
            rtt_data = 12.5f,
            enter_game_queue_request_data = new enter_game_queue_request()
        };
        request.user_info_update_data.Add(new user_info_update());

        var wire = new MemoryStream();
        model.SerializeWithLengthPrefix(wire, AddEnvelope(request), typeof(envelope), PrefixStyle.Fixed32BigEndian, 0);
        byte[] bytes = wire.ToArray();
        // The first four bytes are a big-endian count of the bytes that follow: 00 00 00 2A means
        // 42 more bytes.
        Assert.Equal(bytes.Length - 4, (bytes[0] << 24) | (bytes[1] << 16) | (bytes[2] << 8) | bytes[3]);

        wire.Position = 0;
        var received = new envelope();
        model.DeserializeWithLengthPrefix(wire, received, typeof(envelope), PrefixStyle.Fixed32BigEndian, 0);
        Assert.Equal(expected, received.compression_type);
        req back = RemoveEnvelope(received);
        Assert.Equal(request.user_info_request_data, back.user_info_request_data);
        Assert.Single(back.user_info_update_data);
        // Serialising both messages again must give identical bytes, so every field survived the
        // round trip.
        Assert.Equal(Encode(request), Encode(back));
    }

    [Theory]
    [InlineData(typeof(login_context), "type", 203)]
    [InlineData(typeof(bonus_info), "origin", 204)]
    [InlineData(typeof(bonus_info), "type", 205)]
    [InlineData(typeof(setting), "name", 206)]
    [InlineData(typeof(user_timed_bag), "status", 208)]
    [InlineData(typeof(subsystem_auth_token), "type", 209)]
    [InlineData(typeof(game_metadata), "game_type", 210)]
    [InlineData(typeof(game_metadata), "tournament_progress", 211)]
    [InlineData(typeof(mission_progress_update), "objective_type", 212)]
    [InlineData(typeof(player_passed), "type", 213)]
    [InlineData(typeof(match_data), "state", 215)]
    [InlineData(typeof(leaderboard_award), "type", 216)]
    [InlineData(typeof(leaderboard_result), "type", 217)]
    [InlineData(typeof(target), "type", 218)]
    [InlineData(typeof(target), "category", 219)]
    [InlineData(typeof(ads_reward), "type", 220)]
    public void NestedEnumDecodes(Type message, string field, int readerIndex)
    {
        FieldInfo info = message.GetField(field);
        // The expected value is 5 cast to the field's enum type.
        object expected = Enum.ToObject(info.FieldType, 5);
        // Builds a varint field header (tag << 3, wire type 0) followed by the value 5. For
        // example, tag 2 gives 0x10, 0x05. A one-byte header like this holds only for tags below
        // 16.
        byte[] bytes = { (byte)(info.GetCustomAttribute<ProtoMemberAttribute>().Tag << 3), 5 };

        object decoded = model.Deserialize(new MemoryStream(bytes), null, message);
        Assert.Equal(expected, info.GetValue(decoded));

        using (ProtoReader source = ProtoReader.Create(new MemoryStream(bytes), model, null))
        {
            source.ReadFieldHeader();
            // Calls the private static reader named "_" plus the index on GameDTO, passing null as
            // the existing value and the reader already past the field header.
            MethodInfo read = typeof(GameDTO).GetMethod("_" + readerIndex, BindingFlags.NonPublic | BindingFlags.Static);
            Assert.Equal(expected, read.Invoke(null, new object[] { null, source }));
        }
    }

    [Theory]
    [InlineData(90, false)]
    [InlineData(91, true)]
    public void EnvelopeCompressesOnlyPastThreshold(int length, bool compressed)
    {
        // At 90 characters the bytes must equal the plain UTF-8 text, while at 91 they must differ
        // because they are compressed. Both lengths must round-trip to the same text.
        string text = new string('a', length);
        var wrapper = new Envelope();
        byte[] bytes = wrapper.AddEnvelope(text);
        Assert.Equal(compressed, !bytes.SequenceEqual(Encoding.UTF8.GetBytes(text)));
        Assert.Equal(text, wrapper.RemoveEnvelope(bytes));
    }

    private byte[] Encode(req request)
    {
        var stream = new MemoryStream();
        model.Serialize(stream, request);
        return stream.ToArray();
    }

    // ServerConnection's own envelope code; it reads nothing of the component's state.
    private static readonly ServerConnection connection =
        (ServerConnection)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(ServerConnection));

    private static envelope AddEnvelope(req request)
    {
        return (envelope)Envelope("AddEnvelope", request);
    }

    private static req RemoveEnvelope(envelope received)
    {
        return (req)Envelope("RemoveEnvelope", received);
    }

    /// <summary>
    /// Finds the private instance method by name and invokes it on the uninitialised connection.
    /// </summary>
    private static object Envelope(string method, object argument)
    {
        return typeof(ServerConnection).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(connection, new[] { argument });
    }
}
