/*
 * Drives an in-game debug overlay that destroys itself at start unless ENABLE_DEBUG is set. Static
 * helpers reach the live instance through UIRoot.Instance.DebugPage and pass work to private
 * methods. Those methods write log lines, coloured texts, input text and marker positions, and
 * each is gated by SHOW_DEBUG or a related flag. Every frame, Update turns frame counts into an
 * FPS value about twice a second. Once per second of TimeManager time it also plots raw and lerp
 * RTT samples as chains of rotated line segments, which scroll left once the chart is full. Button
 * handlers change the RTT scale, the cheat level and the screen resolution.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Debug = UnityEngine.Debug; 

using System.Xml.Serialization;
using Ionic.Zip;



public class UIDebugPage : MonoBehaviour
{
    /// <summary>
    /// Checked once in Start; when false the page destroys itself, and a destroyed component
    /// compares equal to null in the null checks the static helpers make.
    /// </summary>
    public static bool ENABLE_DEBUG = false;
    /// <summary>
    /// Gates the FPS and RTT charts and their scale buttons; Update still counts samples and
    /// computes FPS while it is off.
    /// </summary>
    public static bool DEBUG_STATS_ENABLED = false;

	public static bool SHOW_DEBUG = true;
	public static bool SHOW_DEBUG_FPS_TEXT = true;
	public static bool SHOW_DEBUG_RTT_TEXT = true;
	public static bool SHOW_CHEATS_BTNS = true;

    /// <summary>
    /// Top of the RTT chart in milliseconds; it is static, so every instance shares it, and the
    /// scale buttons keep it between 100 and 1200.
    /// </summary>
    private static float MAX_RTT = 350f;
    /// <summary>
    /// Once logLines reaches this count, each new log entry first trims the oldest text from the
    /// front.
    /// </summary>
    private static int MAX_LOG_LINES = 18;
	public static bool BAR_ENABLED = true;

    public enum QualitySettingTypes
    {
        High,
        Medium,
        Low,
        VeryLow,
    }

    public Text DebugText;
    public Text DebugTextRed;
    [SerializeField]
    private Text DebugTextGreen;
    [SerializeField]
    private Text DebugTextPurple;
    [SerializeField]
    private Text DebugTextWhite;
    [SerializeField]
    private Text DebugTextVersion;
    [SerializeField]
    private InputField DebugInputField;
    public GameObject DebugPlaceholderBlue;
    public GameObject DebugPlaceholderRed;
    public GameObject DebugPlaceholderGreen;
    public GameObject DebugPlaceholderViolet;
    public GameObject DebugPlaceholderInputs;
    /// <summary>
    /// Seconds gathered toward the next RTT sample; reset to zero when it reaches UPDATE_TIMER.
    /// </summary>
    float m_fUpdateRTT = 0f;
    public GameObject RTT_DotConnectionPrefab;
    /// <summary>
    /// Pen position of the RTT chart; its x advances one unit per sample until SCROLL_VALUE
    /// samples, and its y is set first for the raw line and then for the lerp line.
    /// </summary>
    Vector3 m_kPos;
    Vector3 m_kPosFPS;
    /// <summary>
    /// RTT samples taken since the last reset; it drives scrolling and the gridline drawn every
    /// 60th sample.
    /// </summary>
    int m_iTimes = 0;
    int m_iTimesFPS = 0;
    /// <summary>
    /// x of PosMiddle recorded in Start; chart pieces that scroll more than one unit left of it are
    /// destroyed.
    /// </summary>
    float m_fStartPosX = 0f;
    float m_fStartPosX_FPS = 0f;
    public Transform PosTop;
    public Transform PosMiddle;
    public Transform PosMiddleRaw;
    public Transform PosBottom;
    public Transform PosTopFPS;
    public Transform PosMiddleFPS;
    public Transform PosBottomFPS;
    public GameObject CheatBtns;
    /// <summary>
    /// Counts how often the white log has been shown; cheat buttons can appear only on even counts.
    /// </summary>
    int cheatsBtnsCounter = 0;

    const float UPDATE_TIMER = 1.0f;
    const float MIN_RTT = 1f;
    /// <summary>
    /// Samples drawn before the RTT chart stops advancing and starts scrolling; at one sample per
    /// UPDATE_TIMER that is 600 seconds.
    /// </summary>
    const float SCROLL_VALUE = 600;
    /// <summary>
    /// FPS samples, one per window of about half a second, before the FPS chart starts scrolling.
    /// </summary>
    const float SCROLL_VALUE_FPS = 150;

    /// <summary>
    /// End points of the last raw, lerp and FPS segments; each new segment is drawn from one of
    /// these to the current pen point.
    /// </summary>
    Vector3 m_kPrevRawPos;
    Vector3 m_kPrevLerpPos;
    Vector3 m_kPrevPosFPS;

    public GameObject FPSStuff;

    public Text RTT;
    public Text RTTText;
    public Text DebugShootCountText;

    /// <summary>
    /// Static switch that Update copies onto RTTObject's active state each frame.
    /// </summary>
    public static bool UpdateRTTDebugEnabled;
    public GameObject RTTObject;
    /// <summary>
    /// PosMiddle's position at Start; ResetRTTDebug restores both RTT containers to it.
    /// </summary>
    private Vector3 middleStartPos;

    public Color RawColor = Color.green;
    public Color LerpColor = Color.magenta;

    /// <summary>
    /// Writes into the live page's input field, and returns quietly when UIManager.Instance,
    /// UIRoot.Instance or its DebugPage is null.
    /// </summary>
    public static void ShowInputText(string strText)
    {
		if (UIManager.Instance == null)
		{
			return;
		}
        if (UIRoot.Instance == null) {
            return;
        }
        if (UIRoot.Instance.DebugPage == null) {
            return;
        }
		
        UIRoot.Instance.DebugPage.DebugInputField.text = strText;
    }

    /// <summary>
    /// Flips the white log's visibility. Each showing increments cheatsBtnsCounter, so with
    /// SHOW_CHEATS_BTNS set the first opening (counter 1) keeps the cheat buttons hidden and the
    /// second (counter 2) shows them. Hiding the log always hides them.
    /// </summary>
    public void ToggleWhiteText() {
        DebugTextWhite.gameObject.SetActive( !DebugTextWhite.gameObject.activeSelf );
        if ( DebugTextWhite.gameObject.activeSelf ) {
            cheatsBtnsCounter++;
            CheatBtns.SetActive( SHOW_CHEATS_BTNS && cheatsBtnsCounter % 2 == 0 );
        }
        else {
            CheatBtns.SetActive( false );
        }
    }

    public static int DebugCheatLevel = 0;
    /// <summary>
    /// Raises the static cheat level, then broadcasts OnPlayerDataReceived with a null argument
    /// through the UIManager's hierarchy. DontRequireReceiver stops objects without that method
    /// from raising errors, and the promo check runs after the broadcast.
    /// </summary>
    public void OnCheatLevelClick() {
        DebugCheatLevel++;
        UIManager.Instance.BroadcastMessage("OnPlayerDataReceived", null, SendMessageOptions.DontRequireReceiver);
        GameManager.Instance.CheckPromoActivation();
    }

    public void OnDebugShotClick_1() {
    }

    public void OnDebugShotClick_2() 
    {
    }

    public void OnDebugShotClick_3() 
    {
    }


    //This function composes a resolution set with the screen's current one the width and height reduced
    //among the downscaling heigh and width taken as params. Then applies the new Resolution at a refresh rate of 30
    void SetResolution(float fDownscale)
    {

        // BASE_W and BASE_H start at -1 and are read from the current resolution only on first
        // use. Later calls scale from that first size rather than compounding, so Low after Medium
        // gives 70% of the first width, not 70% of 82%.
        if (BASE_W == -1)
        {
            BASE_W = UnityEngine.Screen.currentResolution.width;
            BASE_H = UnityEngine.Screen.currentResolution.height;
        }
        
        float fW = BASE_W;
        float fH= BASE_H;
        
        // fDownscale is a percentage of the base size. With 1920x1080 and 18, the code subtracts
        // 345.6 and 194.4, and the int casts truncate the result to 1574x885.
        float fDownscaleW = fDownscale * 0.01f * fW;
        float fDownscaleH = fDownscale * 0.01f * fH;
        
        
        fW -= fDownscaleW;
        fH -= fDownscaleH;
        
        

        UnityEngine.Screen.SetResolution((int)fW,(int)fH, UnityEngine.Screen.fullScreen, 30);
    }


    //Here we give predefined value to set the according downscaling
    public void SetQuality(QualitySettingTypes eType)
    {

        //we should not trigger downscaling
        if (eType == QualitySettingTypes.High)
        {
            SetResolution(0);
        }

        //trigger 18% downscaling
        else if (eType == QualitySettingTypes.Medium)
        {
            SetResolution(18);
        }

        //trigger 30% downscaling
        else if (eType == QualitySettingTypes.Low)
        {
            SetResolution(30);
        }

        //trigger 50% downscaling
        else if (eType == QualitySettingTypes.VeryLow)
        {
            SetResolution(50);
        }
    }


    //set a downscaling act by UI front-end
    public void OnQualityClick(int iQuality)
    {
        // Casts the UI's integer straight to the enum: 0 High, 1 Medium, 2 Low, 3 VeryLow. Any
        // other value matches no branch in SetQuality and changes nothing.
        SetQuality((QualitySettingTypes)iQuality);
    }

    public void OnClearLogs()
    {
        ClearLog();
    }

    /// <summary>
    /// Calls UIRoot's ShowSendGiftsPanel with false and does nothing else.
    /// </summary>
    public void OnIncrementFBLikeClick()
    {
        UIRoot.Instance.ShowSendGiftsPanel(false);
    }

    /// <summary>
    /// Uses the same null guards as ShowInputText plus SHOW_DEBUG_RTT_TEXT; while that flag is off
    /// the RTT label keeps its last text.
    /// </summary>
    public static void ShowRTTText(string strText)
    {
		if (UIManager.Instance == null)
		{
			return;
		}
		 if (UIRoot.Instance == null) {
            return;
        }
        if (UIRoot.Instance.DebugPage == null) {
            return;
        }
        if (!SHOW_DEBUG_RTT_TEXT)
        {
            return;
        }
        UIRoot.Instance.DebugPage.RTTText.text = strText;
    }

    public static void SetActiveDebugPlaceholderInputs(bool bValue)
    {
        if (UIRoot.Instance.DebugPage == null) {
            return;
        }
        UIRoot.Instance.DebugPage.DebugPlaceholderInputs.SetActive(bValue);
    }

    /// <summary>
    /// Flips the FPS chart's visibility; it is ignored while debug stats are off.
    /// </summary>
    public void ToggleUpdateFPS_Graphic()
    {
        if(!DEBUG_STATS_ENABLED)
        {
            return;
        }
        FPSStuff.SetActive(!FPSStuff.activeInHierarchy);
    }

    /// <summary>
    /// Entries appended since the last ClearDebugLog. Trimming does not lower it, so once it
    /// reaches MAX_LOG_LINES every later entry trims once before appending.
    /// </summary>
    static int logLines = 0;
    /// <summary>
    /// Calls to Log, including the evaluation of their arguments, are removed at compile time
    /// unless UNITY_EDITOR or MIT_DEBUG is defined.
    /// </summary>
    [Conditional("UNITY_EDITOR"), Conditional("MIT_DEBUG")]
    public static void Log(string strText, bool force = false)
    {
        if (UIRoot.Instance == null) {
            return;
        }
        if (UIRoot.Instance.DebugPage == null) {
            return;
        }
        // force shows the entry even while SHOW_DEBUG is off.
        if (!SHOW_DEBUG && !force)
        {
            return;
        }
        if (logLines >= MAX_LOG_LINES) {
            UIRoot.Instance.DebugPage.ClearFirstLineLog();
        }
        UIRoot.Instance.DebugPage.DebugLogInternal(strText);
    }

    public static void ClearLog()
    {
        if (UIRoot.Instance == null || UIRoot.Instance.DebugPage == null) {
            return;
        }
        UIRoot.Instance.DebugPage.ClearDebugLog();
    }

    public void ClearFirstLineLog()
    {
        if (UIRoot.Instance.DebugPage == null) {
            return;
        }
        // Finds the first line break; the text from that point plus Environment.NewLine.Length
        // onward is kept.
        int index = DebugTextWhite.text.IndexOf( "\n" );
        DebugTextWhite.text = DebugTextWhite.text.Substring( index + System.Environment.NewLine.Length ); 
    }
    
	private void DebugLogInternal(string strText)
    {
        logLines++;
        // Each entry gets a leading newline and the game time in seconds, as in "[12.5] : msg".
        DebugTextWhite.text += "\n[" + Time.time + "] : " + strText;
    }

    private void ClearDebugLog()
    {
        logLines = 0;
        DebugTextWhite.text = string.Empty;
    }

    void UpdateFPSDebug()
    {
        if (!DEBUG_STATS_ENABLED)
        {
            return;
        }
        m_iTimesFPS++;       

        float fpsValue = fps;

        // The pen moves right for the first 150 samples; after that it stays put and the container
        // scrolls left instead.
        if (m_iTimesFPS < SCROLL_VALUE_FPS)
        {
            m_kPosFPS += Vector3.right * 1.0f;
        }

        // Maps 1 to 120 FPS linearly onto the chart height. For example, 60 FPS gives 59/119,
        // about 0.5, which is mid-height; values past either end are clamped to the top or bottom.
        float percent = (fpsValue - 1) / 119f;
        float y = PosBottomFPS.position.y + (PosTopFPS.position - PosBottomFPS.position).y * percent;



        y = Mathf.Clamp(y, PosBottomFPS.position.y, PosTopFPS.position.y);

        m_kPosFPS = new Vector3(m_kPosFPS.x, y, m_kPosFPS.z);

        Vector3 kCurrentPos = m_kPosFPS;

        Vector3 direction = kCurrentPos - m_kPrevPosFPS;
        // Vector3.Angle is unsigned and measured from straight up, so rotating by its negative
        // around z turns an upright sprite clockwise toward the right. This fits because each
        // segment's x step is always one unit to the right.
        float angle = Vector3.Angle(direction.normalized, Vector3.up);

        // The segment is spawned at the previous point; because SetParent is called with
        // worldPositionStays false, the same position values become local to the parent.
        GameObject pDotCon = (GameObject)GameObject.Instantiate(RTT_DotConnectionPrefab, m_kPrevPosFPS, Quaternion.identity);
        pDotCon.transform.SetParent(PosMiddleFPS, false);

        pDotCon.transform.Rotate(new Vector3(0f, 0f, -angle));

        // Width 1 and length equal to the step between points; the extra 0.2 makes neighbouring
        // FPS segments overlap.
        pDotCon.GetComponent<RectTransform>().sizeDelta = new Vector2(1f, direction.magnitude + 0.2f);

        pDotCon.GetComponent<Image>().color = Color.green;

        m_kPrevPosFPS = kCurrentPos;

        // Once scrolling, the container moves one unit left per sample, and the previous point
        // shifts the same way so the next segment's x step stays one unit.
        if(m_iTimesFPS >= SCROLL_VALUE_FPS)
        {
            PosMiddleFPS.transform.position += Vector3.left * 1.0f;
            m_kPrevPosFPS += Vector3.left * 1.0f;
            DestroyOldsFPS();
        }
    }

    /// <summary>
    /// Destroys FPS chart pieces whose world x has moved more than one unit left of the container's
    /// starting x. Unity defers Destroy to the end of the frame, so removing children inside the
    /// loop does not disturb the iteration.
    /// </summary>
    void DestroyOldsFPS()
    {
        foreach(Transform pTransform in PosMiddleFPS.transform)
        {
            if(pTransform != PosMiddleFPS.transform)
            {
                if(pTransform.position.x < m_fStartPosX_FPS - 1.0f)
                {
                    GameObject.Destroy(pTransform.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Plots one RTT sample on two lines that share the same x: the GetRawRTT value under
    /// PosMiddleRaw in RawColor and the GetRTT value under PosMiddle in LerpColor.
    /// </summary>
    void UpdateRTTDebug()
    {
        if (!DEBUG_STATS_ENABLED)
        {
            return;
        }
        float rawRTT = ServerConnection.Instance.GetRawRTT();
        float rtt = ServerConnection.Instance.GetRTT();
    
        if (m_iTimes < SCROLL_VALUE)
        {
            m_kPos += Vector3.right * 1.0f;
        }
    

        // Both values map MIN_RTT..MAX_RTT onto the chart height. With MAX_RTT at 350, 175 ms
        // gives 174/349, about 0.5, and values outside the range are clamped to the bottom or top.
        float pecentRaw = (rawRTT - MIN_RTT) / (MAX_RTT - MIN_RTT);
        float percentLerp = (rtt - MIN_RTT) / (MAX_RTT - MIN_RTT);
        float y = 0f;
       
        y = PosBottom.position.y + (PosTop.position - PosBottom.position).y * pecentRaw;

        y = Mathf.Clamp(y, PosBottom.position.y, PosTop.position.y);

        m_kPos = new Vector3(m_kPos.x, y, m_kPos.z);

        Vector3 kCurrentPos = m_kPos;

        Vector3 direction = kCurrentPos - m_kPrevRawPos;
        float angle = Vector3.Angle(direction.normalized, Vector3.up);
    
        GameObject pDotCon = (GameObject)GameObject.Instantiate(RTT_DotConnectionPrefab, m_kPrevRawPos, Quaternion.identity);

        pDotCon.transform.SetParent(PosMiddleRaw, false);
        
        pDotCon.transform.Rotate(new Vector3(0f, 0f, -angle));
    
        pDotCon.GetComponent<RectTransform>().sizeDelta = new Vector2(1f, direction.magnitude);
        
        pDotCon.GetComponent<Image>().color = RawColor;
        
        // m_kPos is reused for the lerp line below, so its y is overwritten after this point.
        m_kPrevRawPos = kCurrentPos;
    
        y = PosBottom.position.y + (PosTop.position - PosBottom.position).y * percentLerp;
        
        y = Mathf.Clamp(y, PosBottom.position.y, PosTop.position.y);
        
        m_kPos = new Vector3(m_kPos.x, y, m_kPos.z);

        kCurrentPos = m_kPos;
        
        direction = kCurrentPos - m_kPrevLerpPos;
        angle = Vector3.Angle(direction.normalized, Vector3.up);           
            
        pDotCon = (GameObject)GameObject.Instantiate(RTT_DotConnectionPrefab, m_kPrevLerpPos, Quaternion.identity);

        pDotCon.transform.SetParent(PosMiddle, false);
        
        pDotCon.transform.Rotate(new Vector3(0f, 0f, -angle));
        
        pDotCon.GetComponent<RectTransform>().sizeDelta = new Vector2(1f, direction.magnitude);
        
        pDotCon.GetComponent<Image>().color = LerpColor;
        
        m_kPrevLerpPos = kCurrentPos;
    
        // Every 60th sample adds a faint full-height vertical line at the current x to the raw
        // container.
        if (m_iTimes%60 == 0)
        {
            Vector3 pos = new Vector3(m_kPos.x, PosBottom.position.y,PosBottom.position.z);
            float height = (PosTop.position - PosBottom.position).magnitude;
            
            pDotCon = (GameObject)GameObject.Instantiate(RTT_DotConnectionPrefab, pos, Quaternion.identity);

            pDotCon.transform.SetParent(PosMiddleRaw, false);
            
            pDotCon.GetComponent<RectTransform>().sizeDelta = new Vector2(1f, height);
            
            pDotCon.GetComponent<Image>().color = new Color(255f,255f,255f,0.35f);
        }

        // Both containers and both previous points shift left together, which keeps the raw and
        // lerp lines aligned while scrolling.
        if(m_iTimes >= SCROLL_VALUE)
        {
            PosMiddle.transform.position += Vector3.left * 1.0f;
            PosMiddleRaw.transform.position += Vector3.left * 1.0f;
            DestroyOlds();
            m_kPrevRawPos += Vector3.left * 1.0f;
            m_kPrevLerpPos += Vector3.left * 1.0f;
        }
    }

    /// <summary>
    /// Same culling as DestroyOldsFPS, applied to both RTT containers with m_fStartPosX.
    /// </summary>
    void DestroyOlds()
    {
        foreach(Transform pTransform in PosMiddle.transform)
        {
            if(pTransform != PosMiddle.transform)
            {
                if(pTransform.position.x < m_fStartPosX - 1.0f)
                {
                    GameObject.Destroy(pTransform.gameObject);
                }
            }
        }

        foreach(Transform pTransform in PosMiddleRaw.transform)
        {
            if(pTransform != PosMiddleRaw.transform)
            {
                if(pTransform.position.x < m_fStartPosX - 1.0f)
                {
                    GameObject.Destroy(pTransform.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Raises the chart top by 50 ms within 100..1200, relabels PosTop and clears the chart,
    /// because the points already drawn were scaled to the old top. For example, 350 becomes 400,
    /// while 1200 stays 1200.
    /// </summary>
    public void IncreaseMaxRTT_Click()
    {
        if (!DEBUG_STATS_ENABLED)
        {
            return;
        }
        MAX_RTT += 50;
        MAX_RTT = Mathf.Clamp(MAX_RTT,100,1200);
        PosTop.GetComponent<Text>().text = MAX_RTT + " ms";
        ResetRTTDebug();
    }

    /// <summary>
    /// Mirror of IncreaseMaxRTT_Click: 350 becomes 300, and 100 stays 100.
    /// </summary>
    public void DecreaseMaxRTT_Click()
    {
        if (!DEBUG_STATS_ENABLED)
        {
            return;
        }
        MAX_RTT -= 50;
        MAX_RTT = Mathf.Clamp(MAX_RTT,100,1200);
        PosTop.GetComponent<Text>().text = MAX_RTT + " ms";
        ResetRTTDebug();
    }

    public void ToggleRTTVisual_Click()
    {
        RTTStuff.SetActive(!RTTStuff.activeInHierarchy);
    }

    /// <summary>
    /// Returns both containers to their start position and restarts the sample count. It also sets
    /// the pen and previous points to the container position and destroys every existing segment
    /// and gridline.
    /// </summary>
    void ResetRTTDebug()
    {
        try
        {
            PosMiddle.position = middleStartPos;
            PosMiddleRaw.position = middleStartPos;
            PosTop.GetComponent<Text>().text = MAX_RTT + " ms";

            m_iTimes = 0;
            m_kPos = PosMiddle.position;
            m_kPrevRawPos = PosMiddleRaw.position;
            m_kPrevLerpPos = PosMiddle.position;

            foreach (Transform pTransform in PosMiddle.transform)
                if (pTransform != PosMiddle.transform)
                    GameObject.Destroy(pTransform.gameObject);
           
            foreach (Transform pTransform in PosMiddleRaw.transform)
                if (pTransform != PosMiddleRaw.transform)
                    GameObject.Destroy(pTransform.gameObject);
        }
        catch (System.Exception)
        {
        }
    }

    void Update()
    {
        // The RTT label follows the runtime configuration entry "RTT"; its active state changes
        // only when it differs.
        if (Manager<RuntimeConfigurationHolderManager>.Get().GetDefinition("RTT"))
        {
            if (!RTT.gameObject.activeSelf)
                RTT.gameObject.SetActive(true);
        }
        else
        {
            if (RTT.gameObject.activeSelf)
                RTT.gameObject.SetActive(false);
        }

            UpdateFPS(); 
        // Static flags flipped by the toggle handlers take effect here on the next frame.
        if (PosMiddleRaw.gameObject.activeInHierarchy  != RawRttEnabled)
        {
            PosMiddleRaw.gameObject.SetActive(RawRttEnabled);
        }
        if (PosMiddle.gameObject.activeInHierarchy != LerpRttEnabled)
        {
            PosMiddle.gameObject.SetActive(LerpRttEnabled);
        }

        if (RTTObject.gameObject.activeInHierarchy != UpdateRTTDebugEnabled)
        {
            RTTObject.SetActive(UpdateRTTDebugEnabled);
        }
            

        // Samples RTT once per UPDATE_TIMER seconds of TimeManager time. The timer resets to zero,
        // so any overshoot past the second is dropped.
        m_fUpdateRTT += TimeManager.deltaTime;
        if (m_fUpdateRTT >= UPDATE_TIMER)
        {
            ++m_iTimes;
            m_fUpdateRTT = 0;
            UpdateRTTDebug();
        }

    }

    public static bool DebugShot = false;

    public static Vector3 debugShotPos;
    public static Vector3 debugShotVelocity;

    /// <summary>
    /// Frames and seconds gathered in the current FPS window.
    /// </summary>
    int frameCount = 0;
    float totalTime = 0;

    int fps = 0;
    public GameObject RTTStuff;

    public Text FPSText;

    private void UpdateFPS()
    {

            frameCount = frameCount + 1;
            totalTime += TimeManager.Instance.MasterSource.DeltaTime;

			// Averages over windows longer than half a second; for example, 31 frames in 0.52 s
			// gives 59.6, which rounds to 60. The FPS chart gets one point per window.
			if(totalTime > 0.5f)
			{
	            fps = (int)Mathf.Round(frameCount / totalTime);

				frameCount = 0;
				totalTime = 0;

	           if(SHOW_DEBUG_FPS_TEXT)
				{
	                FPSText.text = "FPS " + fps;
	            }else{
	                FPSText.text = string.Empty;
	            }
	            UpdateFPSDebug();
			}
    }

    void Start()
    {
        if (!ENABLE_DEBUG)
        {
            GameObject.Destroy(gameObject);
            return;
        }
        DebugTextVersion.text = "V. CODE: " + ServerConnection.CLIENT_VERSION;
        
        // Recorded before ResetRTTDebug runs, because that method needs middleStartPos to put the
        // containers back.
        m_fStartPosX = PosMiddle.position.x;
        middleStartPos = PosMiddle.position;

        m_fStartPosX_FPS = PosMiddleFPS.position.x;
        m_kPosFPS = PosMiddleFPS.position;
        m_kPrevPosFPS = m_kPosFPS;

        ClearLog();

        ResetRTTDebug();

        // All text overlays, the cheat buttons and the marker images start hidden.
        DebugText          .gameObject.SetActive( false );
        DebugTextRed       .gameObject.SetActive( false );
        DebugPlaceholderInputs.SetActive( false );
        DebugTextGreen     .gameObject.SetActive( false );
        DebugTextPurple    .gameObject.SetActive( false );
        DebugTextWhite     .gameObject.SetActive( false );
        CheatBtns.SetActive( false );

        DebugPlaceholderBlue  .GetComponent<Image>().enabled = false;
        DebugPlaceholderRed   .GetComponent<Image>().enabled = false;
        DebugPlaceholderGreen .GetComponent<Image>().enabled = false;
        DebugPlaceholderViolet.GetComponent<Image>().enabled = false;
    }

    public static void ShowDebugPlaceholderBlue(Vector3 kPos)
    {
        if (UIRoot.Instance.DebugPage == null) {
            return;
        }
        UIRoot.Instance.DebugPage.ShowDebugPlaceholderBlueInternal(kPos);
    }

    /// <summary>
    /// Like the red, green and violet variants, this activates the marker and moves it to the given
    /// world position, but only while SHOW_DEBUG is set.
    /// </summary>
    private void ShowDebugPlaceholderBlueInternal(Vector3 kPos)
    {
        if (!SHOW_DEBUG)
        {
            return;
        }
        
        DebugPlaceholderBlue.SetActive(true);
        DebugPlaceholderBlue.transform.position = kPos;
    }

    public static void ShowDebugPlaceholderRed(Vector3 kPos)
    {
        if ( UIRoot.Instance.DebugPage == null ) {
            return;
        }
        UIRoot.Instance.DebugPage.ShowDebugPlaceholderRedInternal( kPos );
    }
    
    private void ShowDebugPlaceholderRedInternal(Vector3 kPos)
    {
        if ( !SHOW_DEBUG ) 
        {
            return;
        }
        
        DebugPlaceholderRed.SetActive( true );
        DebugPlaceholderRed.transform.position = kPos;
    }

    public static void ShowDebugPlaceholderGreen(Vector3 kPos)
    {
        if ( UIRoot.Instance.DebugPage == null ) {
            return;
        }
        UIRoot.Instance.DebugPage.ShowDebugPlaceholderGreenInternal( kPos );
    }
    
    private void ShowDebugPlaceholderGreenInternal(Vector3 kPos)
    {
        if ( !SHOW_DEBUG )
        {
            return;
        }

        DebugPlaceholderGreen.SetActive( true );
        DebugPlaceholderGreen.transform.position = kPos;
    }

    public static void ShowDebugPlaceholderViolet(Vector3 kPos)
    {
        if (UIRoot.Instance.DebugPage == null) {
            return;
        }
        UIRoot.Instance.DebugPage.ShowDebugPlaceholderVioletInternal(kPos);
    }

    private void ShowDebugPlaceholderVioletInternal(Vector3 kPos)
    {
        if (!SHOW_DEBUG)
        {
            return;
        }
        
        DebugPlaceholderViolet.SetActive(true);
        DebugPlaceholderViolet.transform.position = kPos;
    }

	public static bool RawRttEnabled = true;
	public static bool LerpRttEnabled = true;
    /// <summary>
    /// Plays a click sound, flips the raw-line flag and mirrors it onto RawCheck; Update then
    /// activates or hides PosMiddleRaw to match.
    /// </summary>
    public void Signal_UseDebugRTTRelease_RawEnabled()
    {
        GameAudioManager.Instance.PlaySound("click", false);
		RawRttEnabled = !RawRttEnabled;
		RawCheck.isOn = RawRttEnabled;
    }

    public void Signal_UseDebugRTTRelease_LerpEnabled()
    {
        GameAudioManager.Instance.PlaySound("click", false);
		LerpRttEnabled = !LerpRttEnabled;
		LerpCheck.isOn = LerpRttEnabled;
    }

	public Toggle RawCheck;
	public Toggle LerpCheck;

    public static void ShowDebugTextGreen(string strText)
    {
        if (UIRoot.Instance.DebugPage == null) {
            return;
        }
        UIRoot.Instance.DebugPage.ShowDebugTextGreenInternal(strText);
    }

    /// <summary>
    /// Like the purple and red variants, this activates the text object and replaces its text while
    /// SHOW_DEBUG is set.
    /// </summary>
    private void ShowDebugTextGreenInternal(string strText)
    {
        if (!SHOW_DEBUG)
        {
            return;
        }
        DebugTextGreen.gameObject.SetActive(true);
        DebugTextGreen.text = strText;
    }

    public static void ShowDebugTextPurple(string strText)
    {
        if (UIRoot.Instance.DebugPage == null) {
            return;
        }
        UIRoot.Instance.DebugPage.ShowDebugTextPurpleInternal(strText);
    }

    private void ShowDebugTextPurpleInternal(string strText)
    {
        if (!SHOW_DEBUG)
        {
            return;
        }
        DebugTextPurple.gameObject.SetActive(true);
        DebugTextPurple.text = strText;
    }

    public static void ShowDebugTextRed(string strText)
    {
        if (UIRoot.Instance.DebugPage == null) {
            return;
        }
        UIRoot.Instance.DebugPage.ShowDebugTextRedInternal(strText);
    }

    private void ShowDebugTextRedInternal(string strText)
    {
        if (!SHOW_DEBUG)
        {
            return;
        }
        DebugTextRed.gameObject.SetActive(true);
        DebugTextRed.text = strText;
    }


    public static void ShowDebugText(string strText, float fDuration)
    {
        if (UIRoot.Instance.DebugPage == null) {
            return;
        }
        UIRoot.Instance.DebugPage.ShowDebugTextInternal(strText, fDuration);
    }

    private void ShowDebugTextInternal(string strText, float fDuration)
    {
        if (!SHOW_DEBUG)
        {
            return;
        }
        
        // Switching off and then on gives the object's components a fresh disable and enable even
        // when a message is already showing.
        DebugText.gameObject.SetActive(false);
        DebugText.gameObject.SetActive(true);
        DebugText.text = strText;
        // Cancels the previous DisableAfter so an older timer cannot hide this message early; it
        // stops every coroutine on this component, and DisableAfter is the only one started here.
        StopAllCoroutines();
        StartCoroutine(DisableAfter(DebugText.gameObject, fDuration));
    }

    IEnumerator DisableAfter(GameObject pObj, float fTime)
    {
        // WaitForSeconds runs on scaled time, so a time scale of 0 keeps the text up until time
        // resumes.
        yield return new WaitForSeconds(fTime);
        pObj.SetActive(false);
    }

	/// <summary>
	/// -1 means the base resolution has not been read yet; see SetResolution.
	/// </summary>
	private float BASE_W = -1;
	private float BASE_H = -1;
}
