using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Security;
using System.Net.Sockets;
using System.Threading;
using GameServerStandIn;
using ProtoBuf;
using UnityEngine;
using Xunit;

/// <summary>The second player of a 1v1, speaking the envelopes to the stand-in as its client would: its kicks
/// time out, as the keeper it lets every kick in, and it answers a chat with a chat; it keeps what the server sends it.</summary>
sealed class Opponent
{
    /// <summary>
    /// One generated model, shared by all instances, for both writing and reading envelopes.
    /// </summary>
    static readonly GameDTO Model = new GameDTO();
    readonly TcpClient client;
    readonly SslStream stream;
    readonly List<soccer.req> received = new List<soccer.req>();
    public string Id;
    public soccer.session_state State;
    public soccer.shot_outcome Result;
    public soccer.leaderboard Board;
    public bool Chatted, Attacking;
    public DateTime Started;

    public Opponent(int port, string token = null, soccer.create_session.realm_enum realm = default(soccer.create_session.realm_enum))
    {
        client = new TcpClient("127.0.0.1", port);
        stream = new SslStream(client.GetStream(), false, (a, b, c, d) => true);
        stream.AuthenticateAsClient("127.0.0.1");
        // The reader starts before the first send so no reply is missed. It is a background thread
        // so it never keeps the test process alive.
        new Thread(Read) { IsBackground = true }.Start();
        Send(new soccer.req { type = soccer.req.type_enum.session_token_request, create_session_data = new soccer.create_session { realm = realm, authentication_token = token } });
    }

    public void Queue(int tier, string ball, int stage = -1)
    {
        // Equips the given ball in slot 1, then enters the queue for the tier. Stage −1 is passed
        // when no career stage is given.
        Send(new soccer.req { type = soccer.req.type_enum.SET_CUSTOMISATION_REQUEST, equipped_items_slot = 1, equipped_items_data = ball });
        Send(new soccer.req { type = soccer.req.type_enum.ENTER_GAME_QUEUE_REQUEST, enter_game_queue_request_data = new soccer.enter_game_queue_request { tier_id = tier, last_career_stage = stage } });
    }

    public void Send(soccer.req message)
    {
        // The lock keeps a reply sent from the reader thread from interleaving with a send from
        // the test thread inside one frame.
        lock (stream) Model.SerializeWithLengthPrefix(stream, ClientSession.Wrap(message), typeof(soccer.envelope), PrefixStyle.Fixed32BigEndian, 0);
    }

    void TurnEnd(soccer.turn_end.turn_end_type type)
    {
        Send(new soccer.req { type = soccer.req.type_enum.TURN_END, turn_end_data = new soccer.turn_end { type = type } });
    }

    void Read()
    {
        try
        {
            while (true)
            {
                var m = ClientSession.Open((soccer.envelope)Model.DeserializeWithLengthPrefix(stream, null, typeof(soccer.envelope), PrefixStyle.Fixed32BigEndian, 0));
                lock (received) received.Add(m);
                if (m.type == soccer.req.type_enum.session_state_data) State = m.session_state_data;
                // Id must be known before game_started, whose starting player is compared with it.
                if (m.type == soccer.req.type_enum.session_state_data) Id = m.session_state_data.user_id;
                if (m.type == soccer.req.type_enum.game_starting) Send(new soccer.req { type = soccer.req.type_enum.match_routine_ready });
                if (m.type == soccer.req.type_enum.game_started) { Attacking = m.game_started_data.starting_player_id == Id; Started = DateTime.UtcNow; }
                // Attacking is flipped on every turn start before the check below, so the player
                // alternates between kicker and keeper.
                if (m.type == soccer.req.type_enum.turn_start) Attacking = !Attacking;
                if ((m.type == soccer.req.type_enum.game_started || m.type == soccer.req.type_enum.turn_start) && Attacking)
                {
                    // The sleep blocks the reader, so anything arriving meanwhile is handled only
                    // after the timeout is sent: 5 s for the opening kick, 1.5 s for later ones.
                    Thread.Sleep(m.type == soccer.req.type_enum.game_started ? 5000 : 1500);
                    TurnEnd(soccer.turn_end.turn_end_type.TIMEOUT);
                }
                // Each shot taken is answered with an ANNOUNCE turn end.
                if (m.type == soccer.req.type_enum.shot_taken) TurnEnd(soccer.turn_end.turn_end_type.ANNOUNCE);
                // Only the GAME_END outcome is kept as the result.
                if (m.type == soccer.req.type_enum.shot_outcome && m.shot_outcome_data.type == soccer.shot_outcome.type_enum.GAME_END) Result = m.shot_outcome_data;
                if (m.type == soccer.req.type_enum.get_leaderboard_response) Board = m.get_leaderboard_response_data;
                if (m.type == soccer.req.type_enum.chat_message_notification)
                {
                    Chatted = true;
                    Send(new soccer.req { type = soccer.req.type_enum.SEND_CHAT_MESSAGE_REQUEST, chat_message_data = new soccer.chat_message { message_type = (int)ChatManager.ChatIDs.chat_fk_2 } });
                }
            }
        }
        catch (Exception) { }
    }

    /// <summary>Takes the first message of the type not taken yet, waiting (with the game's frames running) up to
    /// five seconds.</summary>
    public soccer.req WaitFor(soccer.req.type_enum type)
    {
        soccer.req found = null;
        // A 2 ms sleep per frame over 2500 frames gives at least 5 seconds. Removing the match
        // afterwards lets repeated calls take successive messages of the same type in arrival
        // order.
        EngineLoop.RunUntil(() =>
        {
            Thread.Sleep(2);
            lock (received) found = received.FirstOrDefault(m => m.type == type);
            return found != null;
        }, 2500);
        Assert.True(found != null, "no " + type);
        lock (received) received.Remove(found);
        return found;
    }

    public void Close()
    {
        client.Close();
    }
}
