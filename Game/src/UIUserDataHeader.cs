/*
 * Fills the head of another player's profile. ResetData empties the name and level, hides the
 * flag, shows the default avatar and turns on the loading indicator. FillData turns loading off,
 * even for null data, and then writes the name, the visible level and the country flag. The avatar
 * sprite is never set in FillData. Tapping the avatar opens a zoomed object that its close signal
 * hides. Hiding the header closes the zoomed view and then resets.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The head of a player's profile popup: name, level, country flag and avatar; tapping the
/// avatar opens it zoomed.
/// </summary>
public class UIUserDataHeader : MonoBehaviour
{
    public Text tfName;

    public Text tfLevel;

    public Image flag;

    public Image avatar;

    public GameObject zoomedImage;

    public GameObject loading;

    public soccer.user_data Data { get; private set; }

    public bool ZoomedImageOpen
    {
        // False when no zoomed object is assigned.
        get { return zoomedImage != null && zoomedImage.activeSelf; }
    }

    public void ResetData()
    {
        Data = null;
        SetText(tfName, string.Empty);
        SetText(tfLevel, string.Empty);
        if (flag != null)
        {
            flag.gameObject.SetActive(false);
        }
        if (avatar != null && Manager<UIData>.Get() != null)
        {
            avatar.sprite = Manager<UIData>.Get().DefaultAvatarSprite;
        }
        if (loading != null)
        {
            loading.SetActive(true);
        }
    }

    public void FillData(soccer.user_data data)
    {
        Data = data;
        if (loading != null)
        {
            // Loading is turned off before the null check, so a failed load still stops the
            // indicator.
            loading.SetActive(false);
        }
        if (data == null)
        {
            return;
        }
        SetText(tfName, data.display_name);
        // With a level perception manager, it shows the level that manager gives for this user;
        // otherwise it shows the raw level.
        SetText(tfLevel, Manager<LevelPerceptionManager>.Get() != null ? Manager<LevelPerceptionManager>.Get().GetVisiblePlayerLevel(data.user_id, data.level).ToString() : data.level.ToString());
        if (flag != null && Manager<UIData>.Get() != null)
        {
            // The flag is shown only here, once data has arrived.
            flag.sprite = Manager<UIData>.Get().GetCountryFlagSprite(data.country_code);
            flag.gameObject.SetActive(true);
        }
    }

    public void Signal_OnAvatarRelease()
    {
        if (zoomedImage != null)
        {
            zoomedImage.SetActive(true);
        }
    }

    public void Signal_OnZoomObjectClosed()
    {
        if (zoomedImage != null)
        {
            zoomedImage.SetActive(false);
        }
    }

    public void OnHide()
    {
        Signal_OnZoomObjectClosed();
        ResetData();
    }

    private static void SetText(Text text, string value)
    {
        if (text != null)
        {
            text.text = value;
        }
    }
}
