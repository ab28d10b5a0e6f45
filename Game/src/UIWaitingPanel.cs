/*
 * Overlay waiting panel whose text and fade-in delay are set by Setup before OnShow. With a delay,
 * OnShow starts the CanvasGroup transparent, and Update counts the delay down and then fades it
 * in; without one it appears at full alpha at once. Showing and hiding are announced to the active
 * page through SendMessage, and hiding or disabling resets the delay.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UIRoot in game overlay waiting panel.
/// </summary>
public class UIWaitingPanel : MonoBehaviour
{
    public Text tfFeedback;
    public GameObject loadingIcon;
    
    private bool firstInitDone = false;
    private bool isVisible = false;
    
    private float visibilityDelay = 0f;
    private CanvasGroup myCanvasGroup = null;

    public GameObject BGObject;
    /// <summary>
    /// Static, so the text is shared by all instances; OnShow displays whatever the last Setup
    /// stored.
    /// </summary>
    public static string str;

    public void Setup(string _str, bool showBG, float visibilityDelay = 0f)
    {
        this.visibilityDelay = visibilityDelay;
        UIWaitingPanel.str = _str;

        if (BGObject != null)
            BGObject.SetActive(showBG);
    }

    public void OnShow()
    {
        if (!firstInitDone)
        {
            // Looked up once, on the first show; without a CanvasGroup the panel skips both the
            // delay and the fade.
            myCanvasGroup = GetComponent<CanvasGroup>();
            firstInitDone = true;
        }
        
        if (myCanvasGroup != null)
        {
            if (visibilityDelay <= 0f)
                myCanvasGroup.alpha = 1f;
            else
                myCanvasGroup.alpha = 0f;
        }

        this.isVisible = true;
        tfFeedback.text = UIWaitingPanel.str;

        if (UIManager.Instance.ActivePage != null)
            UIManager.Instance.ActivePage.SendMessage("OnWaitingPanelAppeared", SendMessageOptions.DontRequireReceiver);
    }

    public void OnHide()
    {
        UIManager uiManager = UIManager.Instance;
        // A ShopScrollerPage popup in front has its particles cleared when the panel hides.
        if(uiManager.FrontPopup != null && uiManager.FrontPopup.name == "ShopScrollerPage")
        {
            uiManager.FrontPopup.GetComponent<UIShopScrollerPage>().ClearAllParticles();
        }

        if (UIManager.Instance.ActivePage != null)
            UIManager.Instance.ActivePage.SendMessage("OnWaitingPanelRemoved", SendMessageOptions.DontRequireReceiver);
        this.isVisible = false;
        this.visibilityDelay = 0f;
    }

    void OnDisable()
    {
        this.isVisible = false;
        this.visibilityDelay = 0f;
    }

    void Update()
    {
        if (myCanvasGroup != null)
        {
            if (this.isVisible && myCanvasGroup.alpha < 1f)
            {
                if (visibilityDelay > 0f)
                {
                    visibilityDelay -= Time.deltaTime;
                }
                else
                {
                    // Alpha rises by 8 per second, so a full fade from zero takes 0.125 seconds.
                    // For example, a 0.5 second delay keeps the panel hidden for half a second,
                    // then it is fully shown about an eighth of a second later.
                    myCanvasGroup.alpha += Time.deltaTime * 8f;
                    if (myCanvasGroup.alpha > 1f)
                        myCanvasGroup.alpha = 1f;
                }
            }
        }
        
        if (loadingIcon.activeInHierarchy)
        {
            // Uses the same shared angle and 150 degrees per second as the connection panel.
            UIRoot.loadingRotZ += (TimeManager.Instance.MasterSource.DeltaTime * (360 / 2.4f)) % 360;
            loadingIcon.transform.eulerAngles = new Vector3(0, 0, -UIRoot.loadingRotZ);
        }
    }
}
