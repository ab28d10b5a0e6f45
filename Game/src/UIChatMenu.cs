/*
 * Runs the quick chat. Setup resets the category and closes the panel. A phrase button sends the
 * phrase to the server, tells ChatManager for the bot, shows it in the player's own balloon and
 * closes the panel. ShowChat sets a countdown per balloon, and Update hides each balloon when its
 * countdown runs out. OnHidingChat is sent upwards whenever the panel closes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The reward page's quick chat: a button opens the list of phrases of the chosen category, a
/// phrase is sent to the opponent (or the bot), and received phrases show in a balloon beside
/// the sender's avatar.
/// </summary>
public class UIChatMenu : MonoBehaviour
{
    public GameObject btShowChat;

    public GameObject chatPanel;

    public Text playerBalloon;

    public Text opponentBalloon;

    public List<GameObject> categoryPoints = new List<GameObject>();

    /// <summary>
    /// Seconds a balloon stays up, counted in unscaled time.
    /// </summary>
    public float balloonTime = 3f;

    private bool singlePlayer;

    /// <summary>
    /// A timer at or below zero means no countdown is running.
    /// </summary>
    private float playerBalloonTimer;

    private float opponentBalloonTimer;

    public ChatManager.ChatCategories CurrentCategory { get; private set; }

    public bool IsOpen
    {
        get { return chatPanel != null && chatPanel.activeSelf; }
    }

    public ChatManager.ChatIDs LastShownChat { get; private set; }

    public void Setup(bool isSinglePlayer)
    {
        singlePlayer = isSinglePlayer;
        CurrentCategory = ChatManager.ChatCategories.chat_fk;
        if (chatPanel != null)
        {
            chatPanel.SetActive(false);
        }
        UpdateChatPoints(0);
    }

    // The reward page's show handler shows a phrase that came before the page (ServerConnection.CheckChatMsgOutsideReward)
    // ahead of its Setup, so the last page's balloons are hidden as the page is enabled, before that handler.
    private void OnEnable()
    {
        LastShownChat = ChatManager.ChatIDs.invalid;
        HideBalloon(playerBalloon);
        HideBalloon(opponentBalloon);
    }

    public void SetChatButtonActive(bool active)
    {
        if (btShowChat != null)
        {
            // Always hidden in single player, whatever the caller asks.
            btShowChat.SetActive(active && !singlePlayer);
        }
    }

    public void UpdateChatPoints(int idx)
    {
        for (int i = 0; i < categoryPoints.Count; i++)
        {
            if (categoryPoints[i] != null)
            {
                categoryPoints[i].SetActive(i == idx);
            }
        }
        // Index mapping: 0 is chat_fk, 1 is chat_sr, 2 is emoticon. Any other index turns every
        // point off and keeps the previous category.
        ChatManager.ChatCategories[] categories = { ChatManager.ChatCategories.chat_fk, ChatManager.ChatCategories.chat_sr, ChatManager.ChatCategories.emoticon };
        if (idx >= 0 && idx < categories.Length)
        {
            CurrentCategory = categories[idx];
        }
    }

    public void Signal_OnShowChatRelease()
    {
        if (chatPanel != null)
        {
            chatPanel.SetActive(!chatPanel.activeSelf);
            if (!chatPanel.activeSelf)
            {
                // Only the closing toggle notifies the parents; opening sends nothing.
                SendMessageUpwards("OnHidingChat", SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public void Signal_OnChatRelease(int chatId)
    {
        ChatManager.ChatIDs id = (ChatManager.ChatIDs)chatId;
        // The category comes from the id's enum name, not from CurrentCategory.
        ChatManager.ChatCategories category = CategoryOf(id);
        ServerConnection.Instance.SendChat(id, category);
        if (Manager<ChatManager>.Get() != null)
        {
            // The bot gets the raw int id, not the enum.
            Manager<ChatManager>.Get().NotifyBotChat(chatId);
        }
        ShowChat(GameManager.PlayerRole.Player, id);
        if (chatPanel != null)
        {
            chatPanel.SetActive(false);
        }
        SendMessageUpwards("OnHidingChat", SendMessageOptions.DontRequireReceiver);
    }

    public void ShowChat(GameManager.PlayerRole role, ChatManager.ChatIDs id)
    {
        LastShownChat = id;
        // The enum name is used as the localization key.
        string text = LocalizationManager.Instance.GetLocaleString(id.ToString());
        if (role == GameManager.PlayerRole.Opponent)
        {
            ShowBalloon(opponentBalloon, text);
            // A new phrase restarts the countdown, so the balloon stays the full time from the
            // latest phrase.
            opponentBalloonTimer = balloonTime;
        }
        else
        {
            ShowBalloon(playerBalloon, text);
            playerBalloonTimer = balloonTime;
        }
    }

    private static ChatManager.ChatCategories CategoryOf(ChatManager.ChatIDs id)
    {
        string name = id.ToString();
        // Example: a name starting "chat_sr" gives chat_sr, and one starting "emoticon" gives
        // emoticon. Any other name, including an unlisted one, falls back to chat_fk.
        if (name.StartsWith("chat_sr"))
        {
            return ChatManager.ChatCategories.chat_sr;
        }
        if (name.StartsWith("emoticon"))
        {
            return ChatManager.ChatCategories.emoticon;
        }
        return ChatManager.ChatCategories.chat_fk;
    }

    private static void ShowBalloon(Text balloon, string text)
    {
        if (balloon != null)
        {
            balloon.text = text;
            balloon.gameObject.SetActive(true);
        }
    }

    private static void HideBalloon(Text balloon)
    {
        if (balloon != null)
        {
            balloon.gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        // Unscaled time keeps balloons hiding even when the time scale is 0. With 3 seconds at 60
        // frames per second, that is about 180 frames.
        float dt = Time.unscaledDeltaTime;
        if (playerBalloonTimer > 0f)
        {
            playerBalloonTimer -= dt;
            if (playerBalloonTimer <= 0f)
            {
                HideBalloon(playerBalloon);
            }
        }
        if (opponentBalloonTimer > 0f)
        {
            opponentBalloonTimer -= dt;
            if (opponentBalloonTimer <= 0f)
            {
                HideBalloon(opponentBalloon);
            }
        }
    }
}
