using UnityEngine;
using UnityEngine.UI;

public class UIRewardElements : MonoBehaviour
{
    public Text tfSinglePlayerPoints;
    public Text tfPointsMulti;
    public Text tfMedalBronze;
    public Text tfMedalSilver;
    public Text tfMedalGold;
    public Text tfTitle;
    public Text tfTitleMultiplayer;
    public Text tfMedalsLabel;
    public Text tfPlayerPointsLabel;
    public GameObject matchPointsMultiGo;
    public GameObject matchPointsSingleGo;
    public GameObject multiplayerGo;
    public GameObject singleplayerGo;

    /// <summary>
    /// Gold for a completed challenge, red for a failed one.
    /// </summary>
    public void SetTitleTexts(bool won)
    {
        tfTitle.text = LocalizationManager.Instance.GetLocaleString(won ? "career_challenge_completed" : "challenge_failed");
        tfTitle.color = won ? new Color32(250, 200, 22, 255) : new Color32(255, 0, 0, 255);
    }

    /// <summary>
    /// Hidden at startup; whatever shows this panel must activate it again.
    /// </summary>
    private void Start()
    {
        // Sats the element as disabled only once immediately because the information will be always
        // the same over the current game
        gameObject.SetActive(false);
    }
}
