/*
 * Shows download progress from the static DownloadProgress as a 0–100 bar and percentage; every
 * instance reads that one value. When the rounded value reaches 100 it shows a completed label for
 * about a second and then deactivates itself. It also deactivates as soon as the internet is
 * unreachable.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIWaitingDownloadPopup : MonoBehaviour
{
    private static float m_fProgress = 0;
    public static float DownloadProgress
    {
        get
        {
            return m_fProgress;
        }
        set
        {
            m_fProgress = value;
        }
    }

    [SerializeField]
    private Text DownloadingText;
    [SerializeField]
    private Text DownloadingProgressText;
    [SerializeField]
    private UIBar DownloadingBar;
    private float fakeTime;

    // Use this for initialization
    void Start()
    {
        DownloadingText.text = LocalizationManager.Instance.GetLocaleString("menu_updating") + " ...";
    }

    void OnEnable()
    {
        // Each enable starts the bar and label back at zero.
        DownloadingBar.SetValue(Value: 0, Max: 100);
        DownloadingProgressText.text = "0%";
    }

    // Update is called once per frame
    void Update()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            gameObject.SetActive(false);
        }
        else
        {
            // Rounded up, so 99.2 becomes 100 and counts as complete. A rounded value of exactly
            // 50 leaves both the bar and the label unchanged for that frame.
            int progress = Mathf.CeilToInt(DownloadProgress);
            if (progress != 50)
            {
                DownloadingBar.SetValue(Value: progress, Max: 100);
            }

            if (progress >= 100f)
            {
                fakeTime += Time.deltaTime;
                DownloadingProgressText.text = LocalizationManager.Instance.GetLocaleString("tutorial_completed");

                if (fakeTime >= 1f)
                {
                    // fakeTime is not reset on enable, so starting from -1 the next completion
                    // waits about two seconds before closing.
                    fakeTime = -1f;
                    gameObject.SetActive(false);
                }
            }
            else if (progress != 50)
            {
                DownloadingProgressText.text = progress + "%";
            }
        }
    }
}
