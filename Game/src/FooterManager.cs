/*
 * Singleton host for the footer bar: it shows the bar for a page, wires that page's click handlers
 * and localizes the button labels. Setup computes isConnected and isLogged before calling
 * UpdateStatus, because FooterBar reads both during that refresh. HideBar undoes Setup's
 * activation and returns the host to the parent it had at Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class FooterManager : MonoBehaviour
{
    public static FooterManager Instance;
    private RectTransform footerRectTransform;
    public GameObject FooterBarPrefab;
    public FooterBar Footer;

    public Transform initialParent;
    [HideInInspector]
    public bool isConnected;
    public bool isLogged;

    private void Awake()
    {
        // The last Awake to run owns Instance. The starting parent is remembered so HideBar can
        // restore it.
        Instance = this;
        initialParent = transform.parent;
    }

    public void Setup(GameObject footerHandlerObj, FooterBar.FooterStatus status)
    {
        // Connected means the server connection is up and login is not in offline mode.
        isConnected = ServerConnection.Instance.IsConnected() && !PlayerData.Instance.loginData.offlineMode;

        // Only the Prod realm counts as logged in; any other realm gets FooterBar's guest badge
        // behaviour.
        isLogged = PlayerData.Instance.loginData.realm == soccer.create_session.realm_enum.Prod;

        Footer.gameObject.SetActive(true);
        Footer.UpdateStatus(status);
        // Moves the bar right after the page object in sibling order. In uGUI, later siblings draw
        // on top.
        Footer.transform.SetSiblingIndex(footerHandlerObj.transform.GetSiblingIndex() + 1);

        // The page object must carry a FooterHandlerInterface component, since its methods are
        // subscribed below.
        FooterHandlerInterface footerHandler = footerHandlerObj.GetComponent<FooterHandlerInterface>();

        if (Footer != null)
        {
            // Drops the previous page's handlers so clicks reach only this page.
            Footer.Reset();
            Footer.OnHomeClickEventHandler += footerHandler.OnHomeClick;
            Footer.OnfriendClickEventHandler += footerHandler.OnFriendClick;
            Footer.OnCustomizeClickEventHandler += footerHandler.OnCustomizeClick;
            Footer.OnShopClickEventHandler += footerHandler.OnShopClick;
        }

        SetupLanguage();
    }

	public void SetupLanguage()
	{
        // Each button needs a child named "tfValue" with a Text component.
        Footer.BtnFriend.transform.Find("tfValue").GetComponent<Text>().text = LocalizationManager.Instance.GetLocaleString("menu_friends");
        Footer.BtnMain.transform.Find("tfValue").GetComponent<Text>().text = LocalizationManager.Instance.GetLocaleString("menu_home");
        Footer.BtnCustomize.transform.Find("tfValue").GetComponent<Text>().text = LocalizationManager.Instance.GetLocaleString("menu_customize");
        Footer.BtnShop.transform.Find("tfValue").GetComponent<Text>().text = LocalizationManager.Instance.GetLocaleString("menu_shop");
	}

    public void RequestUpdate()
    {
        if (Footer != null)
        {
            // No status is passed, so the stored page stays and only badges, colors and
            // interactability refresh.
            Footer.UpdateStatus();
        }
    }

    public void SetParent(Transform parent)
    {
        transform.SetParent(parent);
    }

    public void HideBar()
    {
        Footer.gameObject.SetActive(false);
        Footer.HomeGlow.SetActive(false);
        // Returns the host to the parent recorded in Awake, undoing SetParent.
        transform.SetParent(initialParent);
    }

    public float GetHeight()
    {
        if (footerRectTransform == null)
        {
            // The RectTransform is looked up once and cached.
            footerRectTransform = GetComponent<RectTransform>();
        }
        float heightConstant = 5;
        // Reports the bar's height minus 5. For example, a sizeDelta.y of 120 returns 115.
        float height = footerRectTransform.sizeDelta.y - heightConstant;
        return height;
    }
}
