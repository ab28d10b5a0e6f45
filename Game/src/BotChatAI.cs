/*
 * Decides whether and what a bot says in match chat. Initialize arms a response timer in a share
 * of matches, and CanBotChat becomes true once that time passes, up to maxMessages. GetChatMessage
 * then picks a random emoticon or phrase id from the static pool that fits the game mode and the
 * result, and disarms the timer again.
 */
using UnityEngine;

public class BotChatAI : MonoBehaviour
{
    /// <summary>
    /// Percent chance per Initialize that the bot chats at all; a roll from 0 to 99 must fall below
    /// it.
    /// </summary>
    public static int botChatProb = 10;
    public static int[] wonEmoticons;
    public static int[] wonPhrasesFK;
    public static int[] wonPhrasesSR;
    public static int[] loseEmoticons;
    public static int[] losePhrasesFK;
    public static int[] losePhrasesSR;

    public float minResponseTime = 1f;
    public float maxResponseTime = 3f;
    public int maxMessages = 3;

    private int lastPlayerMessage = (int)ChatManager.ChatIDs.invalid;
    /// <summary>
    /// -1 means the timer is not armed; otherwise it holds the Time.time at which the bot may
    /// answer.
    /// </summary>
    private float responseTimer = -1f;
    private int sentMessages;
    private bool initialized;

    public bool CanBotChat
    {
        get { return initialized && sentMessages < maxMessages && responseTimer >= 0f && responseTimer <= Time.time; }
    }

    public void Initialize()
    {
        initialized = true;
        sentMessages = 0;
        lastPlayerMessage = (int)ChatManager.ChatIDs.invalid;
        responseTimer = -1f;
        // When the roll fails the timer stays disarmed, so the bot stays quiet until
        // SetResponseTimer is called.
        if (Random.Range(0, 100) < botChatProb)
        {
            SetResponseTimer();
        }
    }

    public void SetLastPlayerMessage(int chatMessage)
    {
        lastPlayerMessage = chatMessage;
    }

    public void SetResponseTimer()
    {
        responseTimer = Time.time + Random.Range(minResponseTime, maxResponseTime);
    }

    public soccer.chat_message_notification GetChatMessage(GameManager.GameplayTypes gameplay, bool botWon)
    {
        // Disarmed first, so even a null result stops further messages until the timer is armed
        // again.
        responseTimer = -1f;
        // A player emoticon (any id from emoticon_1 up) is answered with an emoticon; otherwise a
        // coin flip decides.
        bool useEmoticon = lastPlayerMessage >= (int)ChatManager.ChatIDs.emoticon_1 || Random.Range(0, 2) == 0;
        bool targetRace = gameplay == GameManager.GameplayTypes.TargetRace;
        int[] pool;
        ChatManager.ChatCategories category;
        if (useEmoticon)
        {
            pool = botWon ? wonEmoticons : loseEmoticons;
            category = ChatManager.ChatCategories.emoticon;
        }
        else if (targetRace)
        {
            pool = botWon ? wonPhrasesSR : losePhrasesSR;
            category = ChatManager.ChatCategories.chat_sr;
        }
        else
        {
            pool = botWon ? wonPhrasesFK : losePhrasesFK;
            category = ChatManager.ChatCategories.chat_fk;
        }
        if (pool == null || pool.Length == 0)
        {
            return null;
        }
        // Only a message that is actually built counts toward maxMessages.
        sentMessages++;
        soccer.chat_message_notification msg = new soccer.chat_message_notification();
        msg.message_category = (int)category;
        msg.message_type = pool[Random.Range(0, pool.Length)];
        msg.user_id_from = FakeServer.Instance != null ? FakeServer.Instance.botData.id : string.Empty;
        // The player's message is used only once.
        lastPlayerMessage = (int)ChatManager.ChatIDs.invalid;
        return msg;
    }
}
