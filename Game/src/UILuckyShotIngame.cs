/*
 * Lucky shot in-game HUD: a feedback banner, a wind indicator, a shot speed gauge and a currency
 * bar. OnShow hides the banner, the top bar and the speed panel, and on its first call records the
 * wind indicator's resting position. The wind indicator is the parent of windDirection.
 * AnimateWindUi shows it enlarged at windPlaceHolder and then glides it back to that recorded
 * position, so OnShow must run before UpdateWindUi. HideWindAnimation shrinks it and then
 * deactivates it.
 */
using System.Collections;
using System.Collections.Generic;
using Soccer;
using UnityEngine;
using UnityEngine.UI;

public class UILuckyShotIngame : MonoBehaviour
{
    // ### Notification ###
    [Header("Notification")]
    [SerializeField] private Image[] imagesToChangeColor;
    [SerializeField] private Image baseGlow;
    [SerializeField] private Outline textOutline;
    [SerializeField] private Text tfFeedback;
    [SerializeField] private Animation feedbackAnim;
    [SerializeField] private GameObject feedbackContainer;

    // ### Wind ###
    [Header("Wind")]
    [SerializeField] private RectTransform windPlaceHolder;
    [SerializeField] private RectTransform windDirection;
    [SerializeField] private Text tfWindSpeed;
    [SerializeField] private Text windLabel;

    // ### Shot Speed ###
    [Header("ShotSpeed")]
    [SerializeField] private GameObject playerSwipeSpeedGo;
    [SerializeField] private Text swipeSpeed;
    [SerializeField] private Slider swipeForce;
    [SerializeField] private Image swipeForceArrow;
    [SerializeField] private Image swipeForceIcon; 
    [SerializeField] private Color slowColor;
    [SerializeField] private Color mediumColor;
    [SerializeField] private Color fastColor;
    [SerializeField] private Color slowColorLigt;
    [SerializeField] private Color mediumColorLight;
    [SerializeField] private Color fastColorLight;

    // ### Currency Bar ###
    [SerializeField] private GameObject topBar;
    [SerializeField] private RectTransform currencyBarPlaceholder;

    /// <summary>
    /// Holds the RealSpeed of the last shot shown, in the same units as the km/h label.
    /// </summary>
    public float shotSpeed;

    private Vector3 windInitialPos;

    #region Notification

    void OnShow(UIPage page)
    {
        // A zero vector means the position has not been captured yet, so only the first show
        // records it; later shows keep the resting position even while the indicator is moved.
        if (windInitialPos == Vector3.zero) {
            windInitialPos = windDirection.parent.position;
        }
        feedbackContainer.SetActive(false);
        topBar.SetActive(false);
        playerSwipeSpeedGo.SetActive(false);
        windLabel.text = LocalizationManager.Instance.GetLocaleString("career_intro_rules_wind");

    }

    public void StartFeedback(string feedbackText, Color feedbackColor, Color glowColor, float customAlpha = 0.5f)
    {
        if (!feedbackContainer.activeSelf) {
            feedbackContainer.SetActive(true);
        }

        // customAlpha applies only to the outline color; a value of exactly 0 also hides baseGlow,
        // and any other value makes it fully opaque.
        feedbackColor.a = customAlpha;

        if (customAlpha == 0) {
            Color _color = baseGlow.color;
            _color.a = 0;
            baseGlow.color = _color;
        } else {
            Color _color = baseGlow.color;
            _color.a = 1;
            baseGlow.color = _color;
        }

        // Every listed image takes glowColor unchanged, including its alpha.
        for (int i=0; i<imagesToChangeColor.Length; i++) {
            imagesToChangeColor[i].color = glowColor;
        }
         
        textOutline.effectColor = feedbackColor;
        tfFeedback.text = feedbackText;
        feedbackAnim.Play();
    }
    #endregion

    #region Wind
    public void UpdateWindUi(float windSpeed, float angle)
    {
        StartCoroutine(AnimateWindUi(windSpeed, angle));
    }

    public void HideWindUI()
    {
        // Hiding runs only if the indicator is active, so a second call after it is hidden does
        // nothing.
        if (windDirection.parent.gameObject.activeSelf) {
            StartCoroutine(HideWindAnimation());    
        }

    }

    #endregion

    #region ShotSpeed

    public void SetTouchSpeed(Soccer.Player.PlayerShots lastShot, bool visible = true)
    {
        if (visible) {
            // Inverts the shot's speed percent and floors it at 0; for example, a speedPercent of
            // 30 gives 70, which falls in the medium band.
            float mapedValue = Mathf.Max(100 - lastShot.speedPercent,0);
            float km = lastShot.RealSpeed;
            shotSpeed = km;

            playerSwipeSpeedGo.SetActive(true);
            swipeSpeed.text = km.ToString("F0") + "<size=19> km/h</size>";

            // The slider never shows less than 15, so even the weakest shot keeps a visible fill.
            swipeForce.value = Mathf.Max(15,mapedValue);

            ColorBlock col = swipeForce.colors;
            swipeForceArrow.color = Color.white;

            // Bands: below 48 is slow, 48 up to under 80 is medium, 80 and above is fast; in the
            // slow band, values from 10 to 19 lift the slider to 19, so a value of 12 shows 19
            // instead of 15.
            if (mapedValue < 48) {
                if (mapedValue > 9 && mapedValue < 20) {
                    swipeForce.value = 19;
                }
                swipeSpeed.color = slowColor;
                col.disabledColor = slowColor;
                swipeForceArrow.sprite = Manager<UIData>.Get().IngameSpeedArrows[0];
                swipeForceIcon.color = slowColor;
                // The later assignment wins, so the label shows the light variant of each band
                // color.
                swipeSpeed.color = slowColorLigt;

            } else if (mapedValue < 80) {
                swipeSpeed.color = mediumColor;
                col.disabledColor = mediumColor;
                swipeForceArrow.sprite = Manager<UIData>.Get().IngameSpeedArrows[1];
                swipeForceIcon.color = mediumColor;
                swipeSpeed.color = mediumColorLight;

            } else {
                swipeSpeed.color = fastColor;
                col.disabledColor = fastColor;
                swipeForceArrow.sprite = Manager<UIData>.Get().IngameSpeedArrows[2];
                swipeForceIcon.color = fastColor;
                swipeSpeed.color = fastColorLight;
            }
            // ColorBlock is a struct, so the edited copy must be assigned back for the slider to
            // use it.
            swipeForce.colors = col;
            swipeForce.gameObject.SetActive(true);
        }
        else { 
            playerSwipeSpeedGo.gameObject.SetActive(false);                
            swipeForce.value = 0;
        }
    }

    #endregion

    #region WindUI
    IEnumerator AnimateWindUi(float windSpeed, float angle)
    {
        Transform parent = windDirection.parent;
        // Toggling the parent off and on makes it active again, even after HideWindAnimation
        // deactivated it.
        parent.gameObject.SetActive(false);
        parent.gameObject.SetActive(true);
        Vector3 endPos = windPlaceHolder.position;
        windDirection.eulerAngles = new Vector3(0,0,angle);
        tfWindSpeed.text = windSpeed.ToString("F1");
        parent.position = endPos;
        // The indicator starts at the placeholder at 1.4 times its size, holds for 0.8 s, then
        // returns to its resting place at full size.
        parent.localScale = Vector3.one * 1.4f;

        parent.GetComponent<Animation>().Play();
        yield return new WaitForSeconds(0.8f);

        // MoveTowards lands exactly on the target, so the equality test ends the loop; it moves 8
        // world units per second while the scale eases toward 1.
        while (parent.position != windInitialPos)
        {
            parent.position = Vector3.MoveTowards(parent.position, windInitialPos, 8 * Time.deltaTime);
            parent.localScale = Vector3.Lerp(parent.localScale, Vector3.one, 18 * Time.deltaTime);
            yield return null;
        }
    }

    IEnumerator HideWindAnimation()
    {
        Transform parent = windDirection.parent;

        float t = 0;
        while (t < 0.3f)
        {
            // A fixed factor of 0.2 per frame shrinks the remaining scale by a fifth each frame
            // for about 0.3 s; AnimateWindUi resets the scale before the next show.
            parent.localScale = Vector3.Lerp(parent.localScale, Vector3.zero, 0.2f);
            t += Time.deltaTime;
            yield return null;
        }
        parent.gameObject.SetActive(false);
    }
    #endregion

    #region CurrencyBar

    public void ShowCurrencyBar()
    {
        topBar.SetActive(true);
        // The shared currency bar is placed at this page's placeholder, with its buttons turned
        // off.
        Manager<CurrencyBarManager>.Get().ShowCurrencyBar(currencyBarPlaceholder, false).SetButtonActiveForBoth(false);
    }

    public void HideCurrencyBar()
    {
        topBar.SetActive(false);
        Manager<CurrencyBarManager>.Get().HideCurrencyBar();
    }
    #endregion
}
