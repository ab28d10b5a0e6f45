/*
 * Loads stage scenes asynchronously and keeps one stage root object, whose active state is
 * enforced every frame. It also switches the global render settings between a captured in-game
 * lighting set and a fixed off-game set. LoadStage filters repeated or uncached requests, resets
 * state and starts LoadStageTask. That task waits for the preloader, loads the scene, captures its
 * lighting, applies off-game lighting, finds the root named after the scene and sets the finished
 * flag. SetStageActiveTask waits for that flag before toggling the stage and updating stadium
 * personalization. The last requested stage is stored in PlayerPrefs for LoadLastStage.
 */
using System.Collections;
using System.Collections.Generic;
using AssetBundles2;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;

public class StageGraphicManager : MonoBehaviour
{
    // Public members
    public static StageGraphicManager Instance;
    /// <summary>
    /// When false, a stage whose tier package is not local is checked against the bundle cache
    /// before a non-downloading load.
    /// </summary>
    public static readonly bool BYPASS_ASSET_BUNDLES = false;
    public static readonly string FORCED_STAGE_TO_LOAD = "Stage_02";
    
    // Private members
    private int m_iCurrentLoadPercent = 0;
    /// <summary>
    /// Set only at the end of LoadStageTask and cleared by InterruptLoading; SetStageActiveTask
    /// polls it through IsLoaded.
    /// </summary>
    private bool m_bFinishedLoading = false;
    /// <summary>
    /// Activation requested for the stage once loading ends; LoadStageTask consumes it and then
    /// resets it.
    /// </summary>
    private bool m_bActivateAfter = false;
    /// <summary>
    /// Active state that Update forces onto the loaded stage object every frame.
    /// </summary>
    private bool m_bShouldBeActive = false;
    /// <summary>
    /// Name of the stage being loaded or last loaded; LoadStage uses it to ignore repeat requests.
    /// </summary>
    private string m_strCurrentLoadedScene = null;
    private GameObject m_pLoadedStageObject = null;
    private GameObject m_pPlayerOffgameLight = null;
    private System.Action m_pOnStageLoaded;
    private System.Action<float> m_pOnStageLoading;
    
    private bool m_bFadeAfter = false;

    /// <summary>
    /// In-game lighting captured from the loaded scene by GetLightingSettings and restored by
    /// SetupIngameAmbientLight.
    /// </summary>
    private AmbientMode m_ambMode;
    private float m_ambIntensity;
    /// <summary>
    /// Indexed as ground, equator, sky, then flat ambient light.
    /// </summary>
    private Color[] m_ambColors = new Color[4];
    private UnityEngine.Rendering.SphericalHarmonicsL2 m_ambProbe;
    
    private DefaultReflectionMode m_reflMode;
    private Cubemap m_customRefl;
    private float m_reflIntensity;

    private Material m_skyBox;

    /// <summary>
    /// Cubemap used as the custom reflection in the off-game lighting.
    /// </summary>
    public Cubemap offgameSpec;
    public float[] offgameAmbient;
    public float offgameAmbientIntensity;

    /// <summary>
    /// Cleared in Awake and set after the first scene load completes; PreloadStageIfNeverLoaded
    /// checks it.
    /// </summary>
    private bool everLoadedAnything;
    
    // Awake
    void Awake()
    {
        // Kept across scene loads, because LoadSceneAsync replaces the open scenes and this object
        // must survive to finish its own coroutines.
        DontDestroyOnLoad(gameObject);
        Instance = this;
        everLoadedAnything = false;
    }

    public int LoadPercent
    {
        get
        {
            return m_iCurrentLoadPercent;
        }
    }

    public string LoadingSceneName
    {
        get
        {
            return m_strCurrentLoadedScene;
        }
    }

    public bool IsLoaded
    {
        get
        {
            return m_bFinishedLoading;
        }
    }

    public GameObject LoadedStage
    {
        get
        {
            return m_pLoadedStageObject;
        }
    }
    
    private void GetLightingSettings()
    {
        m_ambMode = RenderSettings.ambientMode;
        // Skybox mode is stored as Trilight, so restoring it uses the three captured colours
        // rather than the skybox.
        if (m_ambMode == AmbientMode.Skybox)
            m_ambMode = AmbientMode.Trilight;

        m_ambIntensity = RenderSettings.ambientIntensity;

        m_ambProbe = RenderSettings.ambientProbe;
        m_ambColors[0] = RenderSettings.ambientGroundColor;
        m_ambColors[1] = RenderSettings.ambientEquatorColor;
        m_ambColors[2] = RenderSettings.ambientSkyColor;
        m_ambColors[3] = RenderSettings.ambientLight;
        m_reflMode = RenderSettings.defaultReflectionMode;
        m_customRefl = RenderSettings.customReflection;
        m_reflIntensity = RenderSettings.reflectionIntensity;
        m_skyBox = RenderSettings.skybox;
    }

    public void SetupOffgameAmbientLight()
    {
        // Fixed values: flat grey ambient at half intensity, custom reflection from offgameSpec at
        // 0.9, and no skybox.
        RenderSettings.ambientIntensity = 0.5f;
        RenderSettings.ambientLight = new Color(0.38f, 0.38f, 0.38f);
        RenderSettings.ambientMode = AmbientMode.Flat;
        RenderSettings.customReflection = offgameSpec;
        RenderSettings.reflectionIntensity = 0.9f;
        RenderSettings.skybox = null;
        RenderSettings.defaultReflectionMode = DefaultReflectionMode.Custom;
    }

    public void SetupIngameAmbientLight()
    {
        // Restores whatever GetLightingSettings captured last; before any stage has loaded, these
        // fields still hold their default values.
        RenderSettings.ambientMode = m_ambMode;
        RenderSettings.ambientIntensity = m_ambIntensity;
        RenderSettings.ambientGroundColor = m_ambColors[0];
        RenderSettings.ambientEquatorColor = m_ambColors[1];
        RenderSettings.ambientSkyColor = m_ambColors[2];
        RenderSettings.ambientLight = m_ambColors[3];
        RenderSettings.ambientProbe = m_ambProbe;
        RenderSettings.customReflection = m_customRefl;
        RenderSettings.reflectionIntensity = m_reflIntensity;
        RenderSettings.skybox = m_skyBox;
        RenderSettings.defaultReflectionMode = m_reflMode;
    }
    
    public void InterruptLoading()
    {
        // Stops every coroutine on this component, including a pending SetStageActiveTask fade,
        // not only the load.
        StopAllCoroutines();
        m_bFinishedLoading = false;
        m_iCurrentLoadPercent = 0;
        m_strCurrentLoadedScene = null;
    }

    public void LoadLastStage()
    {
        // Falls back to UIPreloader.DEFAULT_SCENE when no stage has been stored yet.
        string strLastStage = PlayerPrefs.GetString("LastStage", UIPreloader.DEFAULT_SCENE);
        // With downloads disabled, a bundled stage that is missing from the cache is not loaded.
        LoadStage(strLastStage, false, false, false);
    }

    public void PreloadStageIfNeverLoaded(string strStageName)
    {
        if (!everLoadedAnything)
            LoadStage(strStageName, false, false, true);
    }

    public delegate void CallBack();

    public void LoadStage(string strStageName, bool bActivateAfter = false, bool fadeAfter = false, bool enableDownload = true, CallBack callBack = null)
    {
        // These flags are updated even when the request is ignored below, so they affect a stage
        // that is already loaded or still loading.
        m_bFadeAfter = fadeAfter;
        m_bShouldBeActive = bActivateAfter;

        // A repeat request for the current stage, whether loaded or still loading, runs the
        // callback at once and starts a fade without reloading.
        if (m_strCurrentLoadedScene == strStageName)
        {
            if (callBack != null)
                callBack();

            UIFader.FadeToTransparent(0.4f, 0.1f);
            
            return;
        }

        // Only when downloads are disallowed: the stage's tier entry decides whether it comes from
        // a bundle, and a missing cached bundle makes the call return. A stage found in no tier is
        // treated as local.
        if (!BYPASS_ASSET_BUNDLES && !enableDownload)
        {
            bool isAnAssetBundle = false;
            Dictionary<int, TierData> tiers = ConfigurationManager.Instance.tiersData;
            foreach (KeyValuePair<int, TierData> pair in tiers)
            {
                if (pair.Value.stageName == strStageName)
                {
                    isAnAssetBundle = pair.Value.package != StagePackage.Local;
                    break;
                }
            }

            if (isAnAssetBundle)
            {
                // Bundle names are looked up in lower case.
                string strStageNameLower = strStageName.ToLowerInvariant();
                if (!AssetBundleManager2.IsAssetBundleInCache(DownloadsManager.kManifestName, strStageNameLower))
                    return;
            }
        }

        // Stops any earlier load before the new name is recorded.
        InterruptLoading();
        m_strCurrentLoadedScene = strStageName;
        m_iCurrentLoadPercent = 0;
        m_bActivateAfter = bActivateAfter;

        // Stored before loading starts, so LoadLastStage picks this stage even if the load is
        // interrupted.
        PlayerPrefs.SetString("LastStage", strStageName);
        StartCoroutine(LoadStageTask(strStageName, callBack));
    }

    public void SetStageActive(bool bActivate)
    {
        StartCoroutine(SetStageActiveTask(bActivate));
    }

    public void SetPlayerLightActive(bool flag)
    {
        if (m_pPlayerOffgameLight != null)
            m_pPlayerOffgameLight.GetComponent<Light>().enabled = flag;
    }
    
    IEnumerator SetStageActiveTask(bool bActivate)
    {
        // Stored first so Update applies it at once, even before loading completes.
        m_bShouldBeActive = bActivate;

        // While IsLoaded is false this keeps waiting; after InterruptLoading it waits until a
        // later load finishes.
        while (!IsLoaded)
            yield return new WaitForEndOfFrame();

        if (m_pLoadedStageObject.activeSelf != bActivate)
            m_pLoadedStageObject.SetActive(bActivate);

        if (bActivate)
        {
            // In career mode the stadium comes from the chapter's configuration id, otherwise from
            // the current tier; -1 means no update.
            int stadiumNumber = -1;
            if (GameManager.isInCareerMode)
            {
                if (GameManager.Instance.CurrentCareerStageData != null)
                {
                    if (CareerManager.Instance.GetChapterUIData(GameManager.Instance.CurrentCareerStageData.chapterID) != null)
                        stadiumNumber = CareerManager.Instance.GetChapterUIData(GameManager.Instance.CurrentCareerStageData.chapterID).configurationId;
                }
            }
            else
            {
                if (GameManager.Instance.CurrentTierData != null)
                    stadiumNumber = GameManager.Instance.CurrentTierData.stadiumId;
            }

            // Personalization is reapplied only when the stadium differs from the current one.
            if (stadiumNumber >= 0 && Manager<StadiumPersonalization>.Get().currentStadiumNumber != stadiumNumber)
            {
                Manager<StadiumPersonalization>.Get().UpdateStadiumPerosnalization(stadiumNumber);
            }
        }

        // The fade runs only if the last LoadStage asked for it and the fader is showing; the flag
        // is cleared either way.
        if (m_bFadeAfter && UIFader.IsActive())
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            UIFader.FadeToTransparent(0.4f, 0);
        }

        m_bFadeAfter = false;
    }

    IEnumerator LoadStageTask(string strStageName, System.Delegate callback)
    {
        while (UIPreloader.preloading)
            yield return new WaitForEndOfFrame();

        // Lightmaps of the previous stage are cleared before the new scene is loaded.
        LightmapSettings.lightmaps = new LightmapData[0];

        bool external = false;
        if (!BYPASS_ASSET_BUNDLES && external)
        {
            string bundleName = strStageName.ToLowerInvariant();
            if (!AssetBundleManager2.IsAssetBundleLoaded(DownloadsManager.kManifestName, bundleName))
            {
                
                AssetBundleManager2.PreLoadAssetBundle(DownloadsManager.kManifestName, bundleName);
           
                while (!AssetBundleManager2.IsAssetBundleLoaded(DownloadsManager.kManifestName, bundleName))
                {
                    yield return new WaitForEndOfFrame();
                }
            }
        }


        // Loads in single mode, so the currently open scenes are replaced.
        AsyncOperation kLoadOperation = SceneManager.LoadSceneAsync(strStageName);

        while (!kLoadOperation.isDone)
        {
            // Progress from 0 to 1 becomes a percentage; e.g. 0.456 gives 45.6, which is stored as
            // 46.
            float fPercent = kLoadOperation.progress * 100;
            int iPercent = Mathf.RoundToInt(fPercent);

            m_iCurrentLoadPercent = iPercent;
            if (m_pOnStageLoading != null)
                m_pOnStageLoading(fPercent);

            // Yielding the operation resumes the coroutine only after loading completes, so the
            // progress is usually recorded once.
            yield return kLoadOperation;
        }

        everLoadedAnything = true;

        // The new scene's lighting is captured before it is overwritten; in the other order,
        // off-game values would be saved as the in-game set.
        GetLightingSettings();
        SetupOffgameAmbientLight();

        if (m_pOnStageLoaded != null)
            m_pOnStageLoaded();

        m_pOnStageLoading = null;
        m_pOnStageLoaded = null;
        
        Scene scene = SceneManager.GetSceneByName(strStageName);
        GameObject[] objectsInScene = scene.GetRootGameObjects();
        for (int i = 0; i < objectsInScene.Length; i++)
        {
            // The stage root must be a root object named exactly like the scene; if none matches,
            // m_pLoadedStageObject is not updated.
            if (objectsInScene[i].name.Equals(strStageName))
            {
                m_pLoadedStageObject = objectsInScene[i];

                if (m_pLoadedStageObject.activeSelf != m_bActivateAfter)
                   m_pLoadedStageObject.SetActive(m_bActivateAfter);

                break;
            }
        }

        // From here Update keeps the stage in the requested state.
        m_bShouldBeActive = m_bActivateAfter;

        m_bFinishedLoading = true;
        m_bActivateAfter = false;
        
        if(callback != null)
            callback.DynamicInvoke();

        if (m_bFadeAfter)
        {
            // When a fade was requested, in-game lighting replaces the off-game lighting applied
            // above.
            SetupIngameAmbientLight();
            UIFader.FadeToTransparent(0.4f, 0);
        }
    }

    void Update()
    {
        // Runs every frame, so a SetActive call on the stage made elsewhere is undone on the next
        // frame.
        if (m_pLoadedStageObject != null)
            if (m_pLoadedStageObject.activeSelf != m_bShouldBeActive)
                m_pLoadedStageObject.SetActive(m_bShouldBeActive);
    }
}
