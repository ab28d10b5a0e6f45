/*
 * Holds the chat message ids and categories, plus the static flags that decide whether chat is
 * available in a match. RefreshActiveFlags reads the friends-only and no-derision settings from
 * configuration. InitializeRewardChat uses the friends-only setting to enable or disable local
 * chat and, in bot matches, sets up a BotChatAI. While ChatActive is set and a UIManager exists,
 * Update polls the bot for replies and sends them through ServerConnection. GetFilteredChatId
 * suppresses configured messages after a game against a non-friend.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ChatManager : Manager<ChatManager> {

    /// <summary>
    /// Number ranges separate the categories: chat_fk starts at 1, chat_sr at 51 and emoticons at
    /// 100. GetPhrasesList matches by name, not by these numbers.
    /// </summary>
    [Serializable]
    public enum ChatIDs
    {
        invalid = -1,
        chat_fk_1 = 1,
        chat_fk_2 = 2,
        chat_fk_3 = 3,
        chat_fk_4 = 4,
        chat_fk_5 = 5,
        chat_fk_6 = 6,

        chat_sr_1 = 51,
        chat_sr_2 = 52,
        chat_sr_3 = 53,
        chat_sr_4 = 54,
        chat_sr_5 = 55,
        chat_sr_6 = 56,

        emoticon_1 = 100,
        emoticon_2 = 101,
        emoticon_3 = 102,
        emoticon_4 = 103,
        emoticon_5 = 104,
    }

    [Serializable]
    public enum ChatCategories
    {
        chat_fk = 11,
        chat_sr = 22,
        emoticon = 33
    }

    /// <summary>
    /// These flags are static, so every instance shares the values that RefreshActiveFlags and
    /// InitializeRewardChat set.
    /// </summary>
    public static bool noDerisionFilterActive = true;
    public static bool LOCAL_CHAT_ENABLED;
    public static bool chatOnlyForFriends;
    public static bool chatForSpecificGameplay;

    public ChatManager() {
    }


	//----------RILEVAMENTO MESSAGO DA NON DERIDERE-----------------
    public ChatIDs GetFilteredChatId(ChatIDs receivedChatId) {
        // Filtering applies only once the end-game status is not NONE and the opponent is not a
        // friend; then an id listed by NoDerisionChat becomes invalid. A null or empty list lets
        // every id through.
        if(noDerisionFilterActive) {
            if(ServerConnection.Instance.CurrentEndGameStatus.status == ServerConnection.EndGameStatus.EndGameType.NONE) {
                return receivedChatId;
            } else {

                //controlla se l'avversario è un amico:
                if(Manager<PlayWithFriendsManager>.Get().GetFriend( TurnManager.Instance.OpponentId ) != null) {
                    return receivedChatId;
                }

                //L'avversario non è un amico, non inviamo se il chatId è incluso tra quelli da filtrare
                int[] idsToNotSend = ConfigurationManager.Instance.NoDerisionChat();
                if(idsToNotSend != null && idsToNotSend.Length > 0) {
                    if(Array.Exists(idsToNotSend, (int e) => { return e == (int)receivedChatId; })) {
                        return ChatIDs.invalid;
                    } else {
                        return receivedChatId;
                    }
                }
                return receivedChatId;
            }
        } else { //il filtro nessuna derisione non è attivo, inviare sempre qualsiasi messaggio
            return receivedChatId;
        }
    }

	public void RefreshActiveFlags() {
        chatOnlyForFriends = ConfigurationManager.Instance.MiniChatEnabledForFriendsOnly();
        noDerisionFilterActive = ConfigurationManager.Instance.NoDerisionChatEnabled();
    }

    public void InitializeRewardChat() {
        // With friends-only chat, a non-friend opponent disables local chat and skips bot setup.
        if(chatOnlyForFriends && Manager<PlayWithFriendsManager>.Get().GetFriend( TurnManager.Instance.OpponentId ) == null) {
            LOCAL_CHAT_ENABLED = false;
            return;
        }

        LOCAL_CHAT_ENABLED = true;
        // No bot chat is set up in the first match after the tutorial; an existing BotChatAI
        // component is reused rather than added again.
        if(GameManager.BotEnabled && !FakeServer.Instance.firstMatchAfterTutorial) {
            rematchPlayerRequested = false;
            botChatAI = GetComponent<BotChatAI>();
            if(botChatAI == null) {
                botChatAI = gameObject.AddComponent<BotChatAI>();
            }
            botChatAI.Initialize();
        }
    }


    public void NotifyPlayerRematchRequested(){
        rematchPlayerRequested = true;
    }

    //------------------------ BOT CHAT -----------------------------------
    BotChatAI botChatAI = null;
    /// <summary>
    /// Does nothing when no bot is set up; otherwise stores the player's message and starts the
    /// bot's response timer.
    /// </summary>
    public void NotifyBotChat(int chatMessage) {
        if(botChatAI) {
            botChatAI.SetLastPlayerMessage(chatMessage);
            botChatAI.SetResponseTimer();
        }
    }


    //------------------------ HELPER -----------------------------------
    //Recive chatCategories as enmu (ei type int)
    public List<string> GetPhrasesList(ChatCategories cat) {
        // Names are matched by substring, e.g. chat_fk yields chat_fk_1 to chat_fk_6; invalid
        // never matches any category.
        string[] chatsEnum = Enum.GetNames(typeof(ChatIDs));
        List<string> chats = new List<string>();

        for (int i = 0; i < chatsEnum.Length; i++) {
            if(chatsEnum[i].Contains(cat.ToString())){
                chats.Add(chatsEnum[i]);
            }
        }
        return chats;
    }
    //--------------------------------------------------------------------


	void UpdateBotChat() {
        // The bot stops chatting once the player asks for a rematch. The message is chosen from
        // the current gameplay and whether the game was lost.
        if(rematchPlayerRequested == false && botChatAI && botChatAI.CanBotChat) {
            var msg = botChatAI.GetChatMessage(GameManager.Instance.CurrentGameplay, !ServerConnection.Instance.CurrentEndGameStatus.GetGameWon());
            if(msg != null) {
                ServerConnection.Instance.OnBotChat(msg);
            }
        }
    }

    bool rematchPlayerRequested = false;
    UIManager uiMng;
    public bool ChatActive = false;
    void Update() {
		if(!ChatActive) return;

        // Bot chat does not run until a UIManager exists; once found, it is cached.
        if(uiMng == null) {
            uiMng = UIManager.Instance;
            if(uiMng == null) {
                return;
            }
        }

        UpdateBotChat();
    }

    void Awake() {
        base.Awake();
    }
}
