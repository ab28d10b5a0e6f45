/*
 * Moves named asset bundle packs from the network or the local cache into memory and back out
 * again, one step per frame, through AssetBundleManager2 under one manifest name. Callers register
 * pack names with LoadRequest and tune them with SetRequestsPriority and the SetRequest… setters.
 * Update first waits for the manifest, then reconciles every pack against the cache once, then
 * advances a single branch of an else-if chain: pending load callbacks, loads into RAM, reads from
 * cache, network downloads, and finally delayed unloads. The indices packOnLoading,
 * packOnLoadingFromCache and packOnDownloading track the in-flight operation of each kind, with -1
 * meaning none. Subscribed listeners receive per-pack callbacks in ascending priority order, and
 * the overall DownloadManagerState is broadcast through OnDownloadStateChanged. The static pause
 * flag starts true, so nothing advances until ResumeAssetBundles is called.
 */
using System;
using System.Collections.Generic;
using AssetBundles2;
using UnityEngine;

/// <summary>
/// Abstract Unity component; subclasses change behaviour by overriding the virtual hooks, which by
/// default only forward events to the listeners.
/// </summary>
public abstract class AssetBundleDownloadsManager : MonoBehaviour
{
    /// <summary>
    /// Per-pack record holding the lifecycle state, the caller's flags, the in-flight operations
    /// and a weighted error score; instances live in allAssetBundlePacks and are never removed from
    /// it.
    /// </summary>
    public class AssetBundlePackState
    {
        /// <summary>
        /// Usual paths are None → Downloading → Downloaded → Loading → Loaded → Unloading → Cached,
        /// and Cached → LoadingFromCache → Downloaded; a failed download leaves DownloadError,
        /// which is selected again for download.
        /// </summary>
        public enum State
        {
            None = 0,
            Downloading = 1,
            DownloadError = 2,
            Downloaded = 3,
            Cached = 4,
            LoadingFromCache = 5,
            Loading = 6,
            Loaded = 7,
            Unloading = 8
        }

        /// <summary>
        /// The error budget is 1000 points, a small error costs 1 and a big one 100, so ten big
        /// errors (for example ten 403 responses) or 1000 small ones make IsCompromized true, and
        /// every GetNext… selector then skips the pack until ResetErrorPoints.
        /// </summary>
        private static readonly int MAX_CONSECUTIVE_ERRORS_POINTS = 1000;

        private static readonly int SMALL_ERROR_POINTS = 1;

        private static readonly int BIG_ERROR_POINTS = 100;

        public string packageName;

        public int packageNumericId;

        /// <summary>
        /// True when the pack was not found in the cache at request time or at manifest
        /// reconciliation; ComputeMandatoryPercentage counts only new Foreground packs.
        /// </summary>
        public bool isNew;

        public State state;

        /// <summary>
        /// Priority requested by the caller; GetPackPriority derives the effective priority from it
        /// and the current state.
        /// </summary>
        public PackPriority intrinsicPriority;

        /// <summary>
        /// Turning this off for a Loaded pack moves it to Unloading and, after the unload delays,
        /// back to Cached; it also gates selection for RAM loading.
        /// </summary>
        public bool loadInRam;

        /// <summary>
        /// Lets a Cached pack be opened from the cache even when loadInRam is false.
        /// </summary>
        public bool loadFromCache;

        /// <summary>
        /// Packs with this false are never picked by GetNextPackToDownloadFromNet.
        /// </summary>
        public bool download;

        public AssetBundleDownloadOperation downloadOp;

        public AssetBundleDownloadOperation loadFromCacheOp;

        public AssetBundle assetBundle;

        /// <summary>
        /// Request from LoadAllAssetsAsync; its allAssets is what GetRequestLoadedAssets hands out
        /// once the pack is Loaded.
        /// </summary>
        public AssetBundleRequest loadingOp;

        /// <summary>
        /// Weighted points rather than a count of failures; see the constants above.
        /// </summary>
        public int consecutiveErrorsCounter;

        public AssetBundlePackState(string name, State state = State.None)
        {
            packageName = name;
            // The numeric id is what SynchBundleIdsWithServer reports; -1 means the name yields
            // none and the pack is left out of that report.
            packageNumericId = ExtractPackageNumericId(name);
            this.state = state;
            // New packs start as Foreground, so a fresh request counts as mandatory until
            // SetRequestsPriority lowers it.
            intrinsicPriority = PackPriority.Foreground;
            consecutiveErrorsCounter = 0;
        }

        /// <summary>
        /// Splits on '_' and tries the last segment, then the first: "pack_12" gives 12; "7_intro"
        /// gives 7 because "intro" does not parse; "42" gives -1 because a name without an
        /// underscore is rejected before any parsing.
        /// </summary>
        private int ExtractPackageNumericId(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return -1;
            }
            string[] parts = str.Split('_');
            if (parts.Length < 2)
            {
                return -1;
            }
            int result;
            if (int.TryParse(parts[parts.Length - 1], out result))
            {
                return result;
            }
            if (int.TryParse(parts[0], out result))
            {
                return result;
            }
            return -1;
        }

        /// <summary>
        /// A Loaded pack rates NotDefined so it never wins a selection. An intrinsic Foreground
        /// pack stays Foreground. A background pack is raised to Foreground once it is partway
        /// through the pipeline: with loadInRam while Cached, Downloaded, LoadingFromCache or
        /// Loading, and without it only while LoadingFromCache or Loading.
        /// </summary>
        public PackPriority GetPackPriority()
        {
            if (state == State.Loaded)
            {
                return PackPriority.NotDefined;
            }
            if (intrinsicPriority == PackPriority.Foreground)
            {
                return PackPriority.Foreground;
            }
            if (loadInRam)
            {
                if (state == State.Cached || state == State.Downloaded || state == State.LoadingFromCache || state == State.Loading)
                {
                    return PackPriority.Foreground;
                }
            }
            else if (state == State.LoadingFromCache || state == State.Loading)
            {
                return PackPriority.Foreground;
            }
            return intrinsicPriority;
        }

        /// <summary>
        /// LoadRequest calls this when an already known name is requested again, which makes a
        /// compromised pack selectable again.
        /// </summary>
        public void ResetErrorPoints()
        {
            consecutiveErrorsCounter = 0;
        }

        public void AddSmallError()
        {
            consecutiveErrorsCounter += SMALL_ERROR_POINTS;
        }

        public void AddBigError()
        {
            consecutiveErrorsCounter += BIG_ERROR_POINTS;
        }

        /// <summary>
        /// True after even one small error since the last reset; the download selector uses it to
        /// put packs without errors first.
        /// </summary>
        public bool HasConsecutiveErrors()
        {
            return consecutiveErrorsCounter > 0;
        }

        /// <summary>
        /// A non-positive threshold would switch the check off and let packs be retried forever.
        /// </summary>
        public bool IsCompromized()
        {
            if (MAX_CONSECUTIVE_ERRORS_POINTS > 0)
            {
                return consecutiveErrorsCounter >= MAX_CONSECUTIVE_ERRORS_POINTS;
            }
            return false;
        }
    }

    /// <summary>
    /// Raised only when myState actually changes; each raise site compares the old value before
    /// assigning.
    /// </summary>
    public class OnDownloadStateChangedEventArgs : EventArgs
    {
        public DownloadManagerState newState;

        public DownloadManagerState oldState;

        public OnDownloadStateChangedEventArgs(DownloadManagerState newState, DownloadManagerState oldState)
        {
            this.newState = newState;
            this.oldState = oldState;
        }
    }

    /// <summary>
    /// Paused is never stored in myState; GetState reports it while the static pause flag is set
    /// and the manager is not Idle.
    /// </summary>
    public enum DownloadManagerState
    {
        Paused = 0,
        Idle = 1,
        Background = 2,
        MandatoryActivity = 3
    }

    /// <summary>
    /// Subscribe keeps listeners sorted by ascending GetPriority, and every notification loop walks
    /// them in that order.
    /// </summary>
    public interface IListener
    {
        int GetPriority();

        void OnRequestReceived();

        void OnPackageDownloadStarted(string packageName);

        void OnPackageDownloadEnded(string packageName, string error);

        void OnPackageLoadFromCacheStarted(string packageName);

        void OnPackageLoadFromCacheEnded(string packageName);

        void OnPackageLoadInRAMStarted(string packageName);

        void OnPackageLoadInRAMEnded(string packageName);

        void OnPackageUnloadFromRAM(string packageName);

        void OnCurrentRequestsCompleted(bool newContentDownloaded);

        void OnUpdateContentAllowed();
    }

    /// <summary>
    /// The numeric order matters: the selectors compare priorities with &lt; and &lt;=, so higher
    /// values are picked first.
    /// </summary>
    public enum PackPriority
    {
        NotDefined = 0,
        BackgroundSecondary = 1,
        BackgroundPrimary = 2,
        Foreground = 3
    }

    /// <summary>
    /// Copied into enableAssetBundles only by Initialize, so a later change in the inspector has no
    /// effect until Initialize runs again.
    /// </summary>
    public bool EnableAssetBundles = true;

    /// <summary>
    /// While false, Update never starts loading the manifest and stays in the waiting branch.
    /// </summary>
    public bool CanInitializeManager = true;

    /// <summary>
    /// Master switch for all server synch; when false, RequestSynchBundleIdsWithServer and
    /// SynchBundleIdsWithServer do nothing.
    /// </summary>
    public bool SynchDownloadedBundlesIdsWithServer = true;

    public float EmulateBadPerformanceNetworkDelay;

    public float EmulateBadDiskStatusDelay;

    /// <summary>
    /// Seconds after RequestSynchBundleIdsWithServer before Update forces the synch even though
    /// work is still running.
    /// </summary>
    public float MaxTimeBeforeServerSynch = 2f;

    /// <summary>
    /// Realtime seconds that must pass after the last unload request before an Unloading pack is
    /// unloaded, so a quick re-request can cancel it cheaply.
    /// </summary>
    public float timeBeforeUnloads = 2f;

    /// <summary>
    /// Minimum realtime gap between two actual unloads, so a batch is released one bundle at a
    /// time.
    /// </summary>
    public float minTimeBetweenUnloads = 0.3f;

    /// <summary>
    /// These three defaults are copied into every pack that LoadRequest creates.
    /// </summary>
    protected bool defaultLoadPackageInRam = true;

    protected bool defaultLoadPackageFromCache = true;

    protected bool defaultDownloadPackage = true;

    /// <summary>
    /// Filled lazily by GetManifestName.
    /// </summary>
    protected string _kManifestName;

    /// <summary>
    /// Seconds since lastManifestInitializationAttemptStartTime after which Update stops waiting
    /// for the manifest and reports Background; that start time is 0 until InvalidateManifest sets
    /// it, so by default the clock runs from startup.
    /// </summary>
    protected float assetBundleInitializationTimeout = 25f;

    /// <summary>
    /// Instance-level pause that stops Update just like the static flag but is not reflected by
    /// GetState.
    /// </summary>
    [HideInInspector]
    public bool fakePause;

    /// <summary>
    /// Static, so it pauses every manager at once; it starts true, so ResumeAssetBundles must be
    /// called before any work happens.
    /// </summary>
    protected static bool pause = true;

    protected bool enableAssetBundles;

    /// <summary>
    /// Update returns early while this is false; requests and setters raise it, and the idle branch
    /// clears it once the state is Idle.
    /// </summary>
    protected bool mightHaveSomethingToDo = true;

    protected bool initialized;

    /// <summary>
    /// In-flight manifest load; while it is non-null Update treats the manifest as not ready even
    /// if AssetBundleManager2 already reports it initialized.
    /// </summary>
    protected AssetBundleLoadManifestOperation initOp;

    /// <summary>
    /// Earliest time for the next manifest attempt; only the offline branch pushes it one second
    /// ahead.
    /// </summary>
    protected float nextInitTime;

    /// <summary>
    /// After a download-side failure no new network download starts before this time, one second
    /// later.
    /// </summary>
    protected float retryTime;

    protected DownloadManagerState myState;

    protected List<IListener> allListeners;

    protected float lastManifestInitializationAttemptStartTime;

    /// <summary>
    /// Set on every frame the manifest is not ready, so the first ready frame runs the
    /// reconciliation block in Update; it stays set while that block returns early.
    /// </summary>
    private bool firstAfterManifestInitialization;

    /// <summary>
    /// Set once the manifest wait exceeds the timeout; it keeps Update from switching back to
    /// MandatoryActivity while waiting and is cleared when the manifest becomes ready.
    /// </summary>
    protected bool timeouted;

    protected bool attachedToUIManager;

    /// <summary>
    /// Counts calls to LoadRequest and SetNoNewRequests, including LoadRequest calls with an empty
    /// list.
    /// </summary>
    protected int requestsReceived;

    /// <summary>
    /// Time of a pending synch request, or -1 when none is pending.
    /// </summary>
    protected float serverSynchRequestTime = -1f;

    /// <summary>
    /// Realtime of the last actual unload, -1 before the first one.
    /// </summary>
    protected float lastUnloadTime = -1f;

    /// <summary>
    /// Realtime at which the current unload delay started, -1 when no delay is running.
    /// </summary>
    protected float lastUnloadRequestTime = -1f;

    /// <summary>
    /// Reported through OnCurrentRequestsCompleted and then reset, so each report covers only
    /// downloads since the previous one.
    /// </summary>
    protected bool newContentDownloaded;

    /// <summary>
    /// True from a request until Update's idle branch sends the completion notification.
    /// </summary>
    protected bool isFulfillingRequest;

    /// <summary>
    /// Nesting counter; while it is above zero Update delivers OnUpdateContentAllowed at once
    /// instead of waiting for a page change.
    /// </summary>
    protected int updateListenersImmediately;

    /// <summary>
    /// Marks an OnUpdateContentAllowed delivery that is owed to listeners; set after each
    /// completion notification, cleared by UpdateListeners.
    /// </summary>
    protected bool listenerUpdateToDoAtFirstPageChange;

    /// <summary>
    /// Packs are only ever appended, so the indices stored in assetBundlePacksByName and in the
    /// packOn… fields stay valid until Initialize replaces both collections.
    /// </summary>
    protected List<AssetBundlePackState> allAssetBundlePacks;

    protected Dictionary<string, int> assetBundlePacksByName;

    /// <summary>
    /// Index of the pack whose LoadAllAssetsAsync is running, or -1; the two fields below follow
    /// the same convention for cache reads and downloads.
    /// </summary>
    protected int packOnLoading;

    protected int packOnLoadingFromCache;

    protected int packOnDownloading;

    /// <summary>
    /// Progress of mandatory content from 0 to 1, computed by ComputeMandatoryPercentage.
    /// </summary>
    protected float mandatoryDownloadPerc;

    /// <summary>
    /// Intrinsic priority of the last pack that finished loading into RAM; the download branch uses
    /// it to spot the switch from BackgroundPrimary to BackgroundSecondary work.
    /// </summary>
    protected PackPriority lastPackPriority;

    /// <summary>
    /// Whether the download round reached packs that already have error points; reset at the start
    /// of each request round.
    /// </summary>
    protected bool isDownloadingPackWithConsecutiveErrors;

    /// <summary>
    /// When true, new requests are ignored and RecomputeState reports Idle; Initialize clears it.
    /// </summary>
    protected bool simulationModeActivitiesCompleted;

    /// <summary>
    /// Packs brought back from Unloading to Loaded whose OnPackageLoadInRAMEnded is still owed,
    /// because listeners were told of the unload; Update delivers them before anything else.
    /// </summary>
    protected List<AssetBundlePackState> pendingFinalizeLoadingCallbacks;

    public event EventHandler<OnDownloadStateChangedEventArgs> OnDownloadStateChanged;

    /// <summary>
    /// Initializes on component creation unless an earlier call to Subscribe or a query already
    /// did, since Initialize wipes all packs and listeners.
    /// </summary>
    public void Awake()
    {
        if (!initialized)
        {
            Initialize();
        }
    }

    /// <summary>
    /// Per-frame driver. Until the manifest is ready it only manages initialization and the
    /// timeout; on the first ready frame it reconciles in-flight work and the cache; after that
    /// each frame runs exactly one branch of the else-if chain below, and early returns in that
    /// chain also skip the immediate listener update at the end.
    /// </summary>
    private void Update()
    {
        if (!enableAssetBundles)
        {
            return;
        }
        if (!initialized)
        {
            Initialize();
        }
        if (!mightHaveSomethingToDo)
        {
            return;
        }
        // Hooks page changes once, as soon as a UIManager exists, so deferred listener updates can
        // be delivered on the next page change; this runs even while paused.
        if (!attachedToUIManager && Manager<UIManager>.Get() != null)
        {
            Manager<UIManager>.Get().OnChangingPage += UIManager_OnChangingPage;
            attachedToUIManager = true;
        }
        if (pause || fakePause)
        {
            return;
        }
        // Manifest not ready, or its load still in flight: report mandatory work and handle the
        // initialization attempts, then stop for this frame.
        if (!AssetBundleManager2.IsInitialized(GetManifestName()) || initOp != null)
        {
            firstAfterManifestInitialization = true;
            // After a timeout the state stays Background instead of flipping back to
            // MandatoryActivity on every frame of waiting.
            if (!timeouted && myState != DownloadManagerState.MandatoryActivity)
            {
                DownloadManagerState downloadManagerState = myState;
                myState = DownloadManagerState.MandatoryActivity;
                if (this.OnDownloadStateChanged != null)
                {
                    this.OnDownloadStateChanged(this, new OnDownloadStateChangedEventArgs(myState, downloadManagerState));
                }
            }
            mandatoryDownloadPerc = 0f;
            if (initOp == null)
            {
                // The timeout is checked only between attempts; once it fires, later frames still
                // keep retrying because timeouted skips this branch and falls through to the
                // attempt below.
                if (!timeouted && Time.time - lastManifestInitializationAttemptStartTime > assetBundleInitializationTimeout)
                {
                    timeouted = true;
                    OnTimeouted();
                    if (myState != DownloadManagerState.Background)
                    {
                        DownloadManagerState downloadManagerState = myState;
                        myState = DownloadManagerState.Background;
                        if (this.OnDownloadStateChanged != null)
                        {
                            this.OnDownloadStateChanged(this, new OnDownloadStateChangedEventArgs(myState, downloadManagerState));
                        }
                    }
                }
                else if (CanInitializeManager && Time.time >= nextInitTime)
                {
                    // Online, an attempt starts and initOp blocks further ones until it finishes;
                    // offline, the next check is pushed one second ahead.
                    if (Application.internetReachability != NetworkReachability.NotReachable)
                    {
                        initOp = AssetBundleManager2.Initialize(GetManifestName());
                    }
                    else
                    {
                        nextInitTime = Time.time + 1f;
                    }
                }
            }
            else if (initOp.IsDone())
            {
                // Clearing the finished operation lets the next frame check IsInitialized; if the
                // attempt failed, a new one starts immediately because nextInitTime has already
                // passed.
                initOp = null;
            }
            return;
        }
        AssetBundlePackState assetBundlePackState;
        // Runs once after each manifest (re)initialization: settles operations that may have been
        // interrupted, re-checks every pack against the cache, then notifies and synchs. An early
        // return leaves the flag set, so the block runs again next frame.
        if (firstAfterManifestInitialization)
        {
            timeouted = false;
            if (packOnLoading >= 0)
            {
                assetBundlePackState = allAssetBundlePacks[packOnLoading];
                if (assetBundlePackState.loadingOp != null)
                {
                    // Waits both for the load and for Manager<DynamicImageCacher>.Get() to yield a
                    // live Unity object, since the bool cast uses Unity's object truth test.
                    if (!assetBundlePackState.loadingOp.isDone || (bool) Manager<DynamicImageCacher>.Get() == false)
                    {
                        return;
                    }
                    // If loadInRam was switched off during the load, the bundle is released
                    // straight back to Cached instead of being reported as loaded.
                    if (!assetBundlePackState.loadInRam)
                    {
                        UnloadBundle(assetBundlePackState, false);
                        lastPackPriority = assetBundlePackState.intrinsicPriority;
                        packOnLoading = -1;
                        return;
                    }
                    assetBundlePackState.state = AssetBundlePackState.State.Loaded;
                    FinalizeLoading(assetBundlePackState);
                    lastPackPriority = assetBundlePackState.intrinsicPriority;
                    packOnLoading = -1;
                }
                else
                {
                    // No load operation survives, so the pack falls back to Downloaded and
                    // GetNextPackToLoadInRAM will pick it again.
                    assetBundlePackState.state = AssetBundlePackState.State.Downloaded;
                    assetBundlePackState.loadingOp = null;
                    packOnLoading = -1;
                }
            }
            if (packOnLoadingFromCache >= 0)
            {
                assetBundlePackState = allAssetBundlePacks[packOnLoadingFromCache];
                if (assetBundlePackState.loadFromCacheOp != null && string.IsNullOrEmpty(assetBundlePackState.loadFromCacheOp.error))
                {
                    if (!assetBundlePackState.loadFromCacheOp.IsDone())
                    {
                        return;
                    }
                    assetBundlePackState.state = AssetBundlePackState.State.Downloaded;
                    assetBundlePackState.assetBundle = assetBundlePackState.loadFromCacheOp.assetBundle;
                    FinalizeLoadFromCache(assetBundlePackState);
                    packOnLoadingFromCache = -1;
                }
                else
                {
                    // A missing or failed cache read returns the pack to Cached so it is selected
                    // again.
                    assetBundlePackState.state = AssetBundlePackState.State.Cached;
                    assetBundlePackState.loadFromCacheOp = null;
                    packOnLoadingFromCache = -1;
                }
            }
            if (packOnDownloading >= 0)
            {
                assetBundlePackState = allAssetBundlePacks[packOnDownloading];
                // A download still running blocks the rest of reconciliation; only Foreground
                // packs feed the mandatory percentage.
                if (assetBundlePackState.downloadOp != null && string.IsNullOrEmpty(assetBundlePackState.downloadOp.error) && !assetBundlePackState.downloadOp.IsDone())
                {
                    if (assetBundlePackState.intrinsicPriority == PackPriority.Foreground)
                    {
                        ComputeMandatoryPercentage(assetBundlePackState.downloadOp.progress);
                    }
                    return;
                }
                // A failure found here always costs a small error, unlike the main download
                // branch, which charges 403 errors as big ones.
                if (assetBundlePackState.downloadOp == null || !string.IsNullOrEmpty(assetBundlePackState.downloadOp.error))
                {
                    assetBundlePackState.state = AssetBundlePackState.State.DownloadError;
                    FinalizeDownloadError(assetBundlePackState);
                    assetBundlePackState.AddSmallError();
                    packOnDownloading = -1;
                    AssetBundleManager2.AbortAssetBundleDownload(GetManifestName(), assetBundlePackState.packageName);
                    assetBundlePackState.downloadOp = null;
                }
                else
                {
                    assetBundlePackState.state = AssetBundlePackState.State.Downloaded;
                    if (assetBundlePackState.intrinsicPriority == PackPriority.Foreground)
                    {
                        ComputeMandatoryPercentage(1f);
                    }
                    // Listeners get the download-ended callback before assetBundle is stored on
                    // the state.
                    FinalizeDownloadSuccess(assetBundlePackState);
                    assetBundlePackState.assetBundle = assetBundlePackState.downloadOp.assetBundle;
                    newContentDownloaded = true;
                    packOnDownloading = -1;
                }
            }
            // Packs in memory or mid-load are left alone. Unloading packs are released first, and
            // any pack that is in the manifest and cached becomes Cached only if it was None;
            // other states such as DownloadError are kept, but isNew is cleared and the hook still
            // runs.
            for (int i = 0; i < allAssetBundlePacks.Count; i++)
            {
                if (allAssetBundlePacks[i].state != AssetBundlePackState.State.Loaded && allAssetBundlePacks[i].state != AssetBundlePackState.State.Loading && allAssetBundlePacks[i].state != AssetBundlePackState.State.LoadingFromCache)
                {
                    if (allAssetBundlePacks[i].state == AssetBundlePackState.State.Unloading)
                    {
                        UnloadBundle(allAssetBundlePacks[i], false);
                    }
                    if (AssetBundleManager2.BundleBelongsToManifest(GetManifestName(), allAssetBundlePacks[i].packageName) && AssetBundleManager2.IsAssetBundleInCache(GetManifestName(), allAssetBundlePacks[i].packageName))
                    {
                        if (allAssetBundlePacks[i].state == AssetBundlePackState.State.None)
                        {
                            allAssetBundlePacks[i].state = AssetBundlePackState.State.Cached;
                        }
                        FinalizePackageCacheHitAtInitialization(allAssetBundlePacks[i]);
                        allAssetBundlePacks[i].isNew = false;
                    }
                    else
                    {
                        allAssetBundlePacks[i].isNew = true;
                    }
                }
            }
            firstAfterManifestInitialization = false;
            OnManifestInitialized();
            SynchBundleIdsWithServer();
        }
        // Forces a pending synch once it has waited MaxTimeBeforeServerSynch seconds, for example
        // when downloads keep the manager from ever reaching idle.
        if (SynchDownloadedBundlesIdsWithServer && serverSynchRequestTime > 0f && Time.time - serverSynchRequestTime > MaxTimeBeforeServerSynch)
        {
            SynchBundleIdsWithServer();
        }
        if (pendingFinalizeLoadingCallbacks.Count > 0)
        {
            // Walks backwards so RemoveAt does not shift entries that have not been visited yet.
            for (int num = pendingFinalizeLoadingCallbacks.Count - 1; num >= 0; num--)
            {
                FinalizeLoading(pendingFinalizeLoadingCallbacks[num]);
                pendingFinalizeLoadingCallbacks.RemoveAt(num);
            }
        }
        else if (packOnLoading >= 0)
        {
            // Same completion handling as in reconciliation: wait, discard if loadInRam was turned
            // off, otherwise mark Loaded and record lastPackPriority.
            assetBundlePackState = allAssetBundlePacks[packOnLoading];
            if (assetBundlePackState.loadingOp != null)
            {
                if (!assetBundlePackState.loadingOp.isDone || (bool) Manager<DynamicImageCacher>.Get() == false)
                {
                    return;
                }
                if (!assetBundlePackState.loadInRam)
                {
                    UnloadBundle(assetBundlePackState, false);
                    lastPackPriority = assetBundlePackState.intrinsicPriority;
                    packOnLoading = -1;
                    return;
                }
                assetBundlePackState.state = AssetBundlePackState.State.Loaded;
                FinalizeLoading(assetBundlePackState);
                lastPackPriority = assetBundlePackState.intrinsicPriority;
                packOnLoading = -1;
            }
            else
            {
                assetBundlePackState.state = AssetBundlePackState.State.Downloaded;
                assetBundlePackState.loadingOp = null;
                packOnLoading = -1;
            }
        }
        else if ((assetBundlePackState = GetNextPackToLoadInRAM()) != null)
        {
            // A Downloaded pack without a bundle cannot be loaded, so it is sent back to
            // DownloadError with a small error and downloads pause for one second.
            if (assetBundlePackState.assetBundle == null)
            {
                assetBundlePackState.state = AssetBundlePackState.State.DownloadError;
                assetBundlePackState.AddSmallError();
                retryTime = Time.time + 1f;
                // If the download slot still points at this pack it is released, since the pack
                // will be downloaded again.
                if (packOnDownloading == assetBundlePacksByName[assetBundlePackState.packageName])
                {
                    packOnDownloading = -1;
                }
                assetBundlePackState.downloadOp = null;
                return;
            }
            else
            {
                // Loads every asset of the bundle asynchronously; packOnLoading then points at it
                // until completion.
                assetBundlePackState.loadingOp = assetBundlePackState.assetBundle.LoadAllAssetsAsync();
                assetBundlePackState.state = AssetBundlePackState.State.Loading;
                InitializeLoading(assetBundlePackState);
                packOnLoading = assetBundlePacksByName[assetBundlePackState.packageName];
            }
        }
        else if (packOnLoadingFromCache >= 0)
        {
            assetBundlePackState = allAssetBundlePacks[packOnLoadingFromCache];
            if (assetBundlePackState.loadFromCacheOp != null && string.IsNullOrEmpty(assetBundlePackState.loadFromCacheOp.error))
            {
                if (!assetBundlePackState.loadFromCacheOp.IsDone())
                {
                    return;
                }
                assetBundlePackState.state = AssetBundlePackState.State.Downloaded;
                assetBundlePackState.assetBundle = assetBundlePackState.loadFromCacheOp.assetBundle;
                FinalizeLoadFromCache(assetBundlePackState);
                packOnLoadingFromCache = -1;
            }
            else
            {
                assetBundlePackState.state = AssetBundlePackState.State.Cached;
                assetBundlePackState.loadFromCacheOp = null;
                packOnLoadingFromCache = -1;
            }
        }
        else if ((assetBundlePackState = GetNextPackToGetFromCache()) != null)
        {
            if (assetBundlePackState.assetBundle == null)
            {
                // A cached pack missing from the manifest gets a big error and stays Cached, so it
                // is tried again each frame: 1000 / 100 means ten frames until it is compromised
                // and skipped.
                if (!AssetBundleManager2.BundleBelongsToManifest(GetManifestName(), assetBundlePackState.packageName))
                {
                    assetBundlePackState.AddBigError();
                    return;
                }
                assetBundlePackState.loadFromCacheOp = AssetBundleManager2.PreLoadAssetBundle(GetManifestName(), assetBundlePackState.packageName);
                assetBundlePackState.state = AssetBundlePackState.State.LoadingFromCache;
                packOnLoadingFromCache = assetBundlePacksByName[assetBundlePackState.packageName];
                InitializeLoadFromCache(assetBundlePackState);
                return;
            }
            else
            {
                // When the bundle is already in memory, the start and end callbacks both fire in
                // this frame and the state passes through LoadingFromCache to Downloaded, taking
                // the bundle from loadFromCacheOp.
                assetBundlePackState.state = AssetBundlePackState.State.LoadingFromCache;
                InitializeLoadFromCache(assetBundlePackState);
                assetBundlePackState.state = AssetBundlePackState.State.Downloaded;
                assetBundlePackState.assetBundle = assetBundlePackState.loadFromCacheOp.assetBundle;
                FinalizeLoadFromCache(assetBundlePackState);
            }
        }
        else if (packOnDownloading >= 0)
        {
            assetBundlePackState = allAssetBundlePacks[packOnDownloading];
            if (assetBundlePackState.downloadOp != null && string.IsNullOrEmpty(assetBundlePackState.downloadOp.error) && !assetBundlePackState.downloadOp.IsDone())
            {
                // A running Foreground download reports progress. A background one is aborted and
                // reset to None when mandatory work appeared meanwhile, so the foreground pack
                // gets the network first.
                if (assetBundlePackState.intrinsicPriority == PackPriority.Foreground)
                {
                    ComputeMandatoryPercentage(assetBundlePackState.downloadOp.progress);
                }
                else if (myState == DownloadManagerState.MandatoryActivity)
                {
                    packOnDownloading = -1;
                    assetBundlePackState.state = AssetBundlePackState.State.None;
                    AssetBundleManager2.AbortAssetBundleDownload(GetManifestName(), assetBundlePackState.packageName);
                    assetBundlePackState.downloadOp = null;
                }
                return;
            }
            else if (assetBundlePackState.downloadOp == null || !string.IsNullOrEmpty(assetBundlePackState.downloadOp.error))
            {
                assetBundlePackState.state = AssetBundlePackState.State.DownloadError;
                // A 403 in the error text costs 100 points and any other failure 1, so ten 403
                // responses compromise a pack while ordinary failures are retried far longer.
                if (assetBundlePackState.downloadOp != null && assetBundlePackState.downloadOp.error.Contains("403"))
                {
                    assetBundlePackState.AddBigError();
                }
                else
                {
                    assetBundlePackState.AddSmallError();
                }
                FinalizeDownloadError(assetBundlePackState);
                retryTime = Time.time + 1f;
                packOnDownloading = -1;
                AssetBundleManager2.AbortAssetBundleDownload(GetManifestName(), assetBundlePackState.packageName);
                assetBundlePackState.downloadOp = null;
            }
            else
            {
                assetBundlePackState.state = AssetBundlePackState.State.Downloaded;
                if (assetBundlePackState.intrinsicPriority == PackPriority.Foreground)
                {
                    ComputeMandatoryPercentage(1f);
                }
                FinalizeDownloadSuccess(assetBundlePackState);
                assetBundlePackState.assetBundle = assetBundlePackState.downloadOp.assetBundle;
                newContentDownloaded = true;
                packOnDownloading = -1;
                // Starts the delayed-synch timer rather than synching on every finished download.
                RequestSynchBundleIdsWithServer();
            }
        }
        else if ((assetBundlePackState = GetNextPackToDownloadFromNet()) != null)
        {
            // No new download before retryTime or while offline; the selected pack is simply
            // picked again on a later frame.
            if (Time.time >= retryTime && Application.internetReachability != NetworkReachability.NotReachable)
            {
                if (assetBundlePackState.GetPackPriority() == PackPriority.Foreground)
                {
                    if (myState != DownloadManagerState.MandatoryActivity)
                    {
                        DownloadManagerState downloadManagerState12 = myState;
                        myState = DownloadManagerState.MandatoryActivity;
                        if (this.OnDownloadStateChanged != null)
                        {
                            this.OnDownloadStateChanged(this, new OnDownloadStateChangedEventArgs(myState, downloadManagerState12));
                        }
                    }
                }
                else
                {
                    // A completion notification goes out at three transitions: leaving mandatory
                    // work, moving from BackgroundPrimary to BackgroundSecondary packs, and
                    // starting the first pack that already has errors. This lets listeners act on
                    // finished content before slower background work goes on.
                    if (myState == DownloadManagerState.MandatoryActivity || (lastPackPriority == PackPriority.BackgroundPrimary && assetBundlePackState.intrinsicPriority == PackPriority.BackgroundSecondary) || (!isDownloadingPackWithConsecutiveErrors && assetBundlePackState.HasConsecutiveErrors()))
                    {
                        isDownloadingPackWithConsecutiveErrors = assetBundlePackState.HasConsecutiveErrors();
                        for (int j = 0; j < allListeners.Count; j++)
                        {
                            allListeners[j].OnCurrentRequestsCompleted(newContentDownloaded);
                        }
                        newContentDownloaded = false;
                        listenerUpdateToDoAtFirstPageChange = true;
                    }
                    if (myState != DownloadManagerState.Background)
                    {
                        DownloadManagerState downloadManagerState12 = myState;
                        myState = DownloadManagerState.Background;
                        if (this.OnDownloadStateChanged != null)
                        {
                            this.OnDownloadStateChanged(this, new OnDownloadStateChangedEventArgs(myState, downloadManagerState12));
                        }
                    }
                }
                // A name the manifest does not know gets a big error and a one-second pause, so
                // ten such frames compromise it.
                if (!AssetBundleManager2.BundleBelongsToManifest(GetManifestName(), assetBundlePackState.packageName))
                {
                    assetBundlePackState.AddBigError();
                    retryTime = Time.time + 1f;
                    return;
                }
                else
                {
                    assetBundlePackState.downloadOp = AssetBundleManager2.PreLoadAssetBundle(GetManifestName(), assetBundlePackState.packageName);
                    // If no operation is returned, the state stays unchanged and the pack is
                    // selected again on a later frame.
                    if (assetBundlePackState.downloadOp != null)
                    {
                        assetBundlePackState.state = AssetBundlePackState.State.Downloading;
                        InitializeDownload(assetBundlePackState);
                        packOnDownloading = assetBundlePacksByName[assetBundlePackState.packageName];
                    }
                }
            }
        }
        else if ((assetBundlePackState = GetNextPackToUnloadFromRAM()) != null)
        {
            // Two gates: timeBeforeUnloads since the unload request and minTimeBetweenUnloads
            // since the last unload. With the defaults, a request at t=10 unloads the first pack
            // just after t=12; the request time is then cleared, so the next Unloading pack only
            // waits until after about t=12.3.
            if (lastUnloadRequestTime < 0f || (float)Time.realtimeSinceStartup - lastUnloadRequestTime > timeBeforeUnloads)
            {
                if (lastUnloadTime < 0f || (float)Time.realtimeSinceStartup - lastUnloadTime > minTimeBetweenUnloads)
                {
                    lastUnloadRequestTime = -1f;
                    UnloadBundle(assetBundlePackState, false);
                    lastUnloadTime = Time.realtimeSinceStartup;
                }
            }
        }
        else
        {
            // Nothing left to do: close the request round by going Idle, reporting completion,
            // owing a content update and running any pending synch.
            if (isFulfillingRequest)
            {
                if (myState != DownloadManagerState.Idle)
                {
                    DownloadManagerState downloadManagerState12 = myState;
                    myState = DownloadManagerState.Idle;
                    if (this.OnDownloadStateChanged != null)
                    {
                        this.OnDownloadStateChanged(this, new OnDownloadStateChangedEventArgs(myState, downloadManagerState12));
                    }
                }
                for (int k = 0; k < allListeners.Count; k++)
                {
                    allListeners[k].OnCurrentRequestsCompleted(newContentDownloaded);
                }
                newContentDownloaded = false;
                listenerUpdateToDoAtFirstPageChange = true;
                isFulfillingRequest = false;
                if (SynchDownloadedBundlesIdsWithServer && serverSynchRequestTime > 0f)
                {
                    SynchBundleIdsWithServer();
                }
            }
            // Idle with nothing pending makes later frames return early until a request or setter
            // raises the flag again.
            if (myState == DownloadManagerState.Idle && mightHaveSomethingToDo)
            {
                mightHaveSomethingToDo = false;
            }
        }
        // In immediate mode the owed OnUpdateContentAllowed is delivered now instead of at the
        // next page change.
        if (updateListenersImmediately > 0 && listenerUpdateToDoAtFirstPageChange)
        {
            UpdateListeners();
        }
    }

    /// <summary>
    /// Defaults to the platform name and caches it; subclasses may return a different manifest.
    /// </summary>
    protected virtual string GetManifestName()
    {
        if (_kManifestName == null)
        {
            _kManifestName = Utility.GetPlatformName();
        }
        return _kManifestName;
    }

    /// <summary>
    /// Derives the manager state from scratch: Idle after simulation, MandatoryActivity while the
    /// manifest is not ready or any pack rates Foreground, Background while any pack is not Loaded,
    /// else Idle. isFulfillingRequest is raised only when the state actually changes into
    /// MandatoryActivity or Background.
    /// </summary>
    protected void RecomputeState()
    {
        if (simulationModeActivitiesCompleted)
        {
            if (myState != DownloadManagerState.Idle)
            {
                DownloadManagerState downloadManagerState12 = myState;
                myState = DownloadManagerState.Idle;
                if (this.OnDownloadStateChanged != null)
                {
                    this.OnDownloadStateChanged(this, new OnDownloadStateChangedEventArgs(myState, downloadManagerState12));
                }
            }
        }
        else if (!AssetBundleManager2.IsInitialized(GetManifestName()) || initOp != null)
        {
            if (myState != DownloadManagerState.MandatoryActivity)
            {
                DownloadManagerState downloadManagerState12 = myState;
                myState = DownloadManagerState.MandatoryActivity;
                isFulfillingRequest = true;
                if (this.OnDownloadStateChanged != null)
                {
                    this.OnDownloadStateChanged(this, new OnDownloadStateChangedEventArgs(myState, downloadManagerState12));
                }
            }
        }
        else
        {
            int num = 0;
            for (int i = 0; i < allAssetBundlePacks.Count; i++)
            {
                if (allAssetBundlePacks[i].GetPackPriority() == PackPriority.Foreground)
                {
                    if (myState != DownloadManagerState.MandatoryActivity)
                    {
                        DownloadManagerState downloadManagerState2 = myState;
                        myState = DownloadManagerState.MandatoryActivity;
                        isFulfillingRequest = true;
                        if (this.OnDownloadStateChanged != null)
                        {
                            this.OnDownloadStateChanged(this, new OnDownloadStateChangedEventArgs(myState, downloadManagerState2));
                        }
                    }
                    return;
                }
                // Counts unfinished packs; the loop stops early at the first Foreground pack, so
                // this count matters only when there is none.
                if (allAssetBundlePacks[i].state != AssetBundlePackState.State.Loaded)
                {
                    num++;
                }
            }
            if (num > 0)
            {
                if (myState != DownloadManagerState.Background)
                {
                    DownloadManagerState downloadManagerState3 = myState;
                    myState = DownloadManagerState.Background;
                    isFulfillingRequest = true;
                    if (this.OnDownloadStateChanged != null)
                    {
                        this.OnDownloadStateChanged(this, new OnDownloadStateChangedEventArgs(myState, downloadManagerState3));
                    }
                }
            }
            else if (myState != DownloadManagerState.Idle)
            {
                DownloadManagerState downloadManagerState3 = myState;
                myState = DownloadManagerState.Idle;
                if (this.OnDownloadStateChanged != null)
                {
                    this.OnDownloadStateChanged(this, new OnDownloadStateChangedEventArgs(myState, downloadManagerState3));
                }
            }
        }
    }

    /// <summary>
    /// Picks a Downloaded pack with loadInRam that is not compromised. GetPackPriority rates every
    /// such pack Foreground, so with the strict comparison the first candidate in list order wins.
    /// </summary>
    protected AssetBundlePackState GetNextPackToLoadInRAM()
    {
        if (!enableAssetBundles)
        {
            return null;
        }
        AssetBundlePackState assetBundlePackState = null;
        PackPriority packPriority = PackPriority.NotDefined;
        for (int i = 0; i < allAssetBundlePacks.Count; i++)
        {
            if (allAssetBundlePacks[i].state == AssetBundlePackState.State.Downloaded && allAssetBundlePacks[i].loadInRam && !allAssetBundlePacks[i].IsCompromized() && (assetBundlePackState == null || packPriority < allAssetBundlePacks[i].GetPackPriority()))
            {
                assetBundlePackState = allAssetBundlePacks[i];
                packPriority = allAssetBundlePacks[i].GetPackPriority();
            }
        }
        return assetBundlePackState;
    }

    /// <summary>
    /// Picks a Cached pack that should be in RAM or opened from cache. Packs with loadInRam rate
    /// Foreground and beat loadFromCache-only ones, which keep their intrinsic priority; ties keep
    /// the earlier pack.
    /// </summary>
    protected AssetBundlePackState GetNextPackToGetFromCache()
    {
        if (!enableAssetBundles)
        {
            return null;
        }
        AssetBundlePackState assetBundlePackState = null;
        PackPriority packPriority = PackPriority.NotDefined;
        for (int i = 0; i < allAssetBundlePacks.Count; i++)
        {
            if (allAssetBundlePacks[i].state == AssetBundlePackState.State.Cached && (allAssetBundlePacks[i].loadInRam || allAssetBundlePacks[i].loadFromCache) && !allAssetBundlePacks[i].IsCompromized() && (assetBundlePackState == null || packPriority < allAssetBundlePacks[i].GetPackPriority()))
            {
                assetBundlePackState = allAssetBundlePacks[i];
                packPriority = allAssetBundlePacks[i].GetPackPriority();
            }
        }
        return assetBundlePackState;
    }

    /// <summary>
    /// Among None and DownloadError packs, picks the highest priority, and at equal priority
    /// prefers a None pack and a pack without error points over an errored one. Example: [A:
    /// DownloadError, Foreground, 1 point], [B: None, Foreground] picks B. Once a None pack is
    /// chosen, later DownloadError packs are not considered at all.
    /// </summary>
    protected AssetBundlePackState GetNextPackToDownloadFromNet()
    {
        if (!enableAssetBundles)
        {
            return null;
        }
        AssetBundlePackState assetBundlePackState = null;
        PackPriority packPriority = PackPriority.NotDefined;
        bool flag = true;
        bool flag2 = true;
        for (int i = 0; i < allAssetBundlePacks.Count; i++)
        {
            // Skips a pack unless it is None, or DownloadError while the current pick is itself
            // DownloadError or there is no pick yet.
            if (allAssetBundlePacks[i].state != AssetBundlePackState.State.None && (!flag || allAssetBundlePacks[i].state != AssetBundlePackState.State.DownloadError))
            {
                continue;
            }
            // Replacement rules: no pick yet; the current pick is DownloadError and the candidate
            // is not, at equal or higher priority; the current pick has errors and the candidate
            // has none, at equal or higher priority; or a strictly higher priority.
            if (!allAssetBundlePacks[i].IsCompromized() && allAssetBundlePacks[i].download && (assetBundlePackState == null || (flag && allAssetBundlePacks[i].state != AssetBundlePackState.State.DownloadError && packPriority <= allAssetBundlePacks[i].GetPackPriority()) || (flag2 && !allAssetBundlePacks[i].HasConsecutiveErrors() && packPriority <= allAssetBundlePacks[i].GetPackPriority()) || packPriority < allAssetBundlePacks[i].GetPackPriority()))
            {
                flag = allAssetBundlePacks[i].state == AssetBundlePackState.State.DownloadError;
                flag2 = allAssetBundlePacks[i].HasConsecutiveErrors();
                assetBundlePackState = allAssetBundlePacks[i];
                packPriority = allAssetBundlePacks[i].GetPackPriority();
            }
        }
        return assetBundlePackState;
    }

    /// <summary>
    /// Returns the first Unloading pack whose loadInRam is off, in list order.
    /// </summary>
    protected AssetBundlePackState GetNextPackToUnloadFromRAM()
    {
        if (!enableAssetBundles)
        {
            return null;
        }
        AssetBundlePackState result = null;
        for (int i = 0; i < allAssetBundlePacks.Count; i++)
        {
            if (allAssetBundlePacks[i].state == AssetBundlePackState.State.Unloading && !allAssetBundlePacks[i].loadInRam)
            {
                result = allAssetBundlePacks[i];
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Fraction of new Foreground packs already Loaded, plus the current download's share. Example:
    /// 4 such packs, 1 Loaded, progress 0.5 gives 1/4 + 0.5/4 = 0.375. With no new Foreground packs
    /// the result is 1.
    /// </summary>
    protected void ComputeMandatoryPercentage(float progress)
    {
        int num = 0;
        int num2 = 0;
        for (int i = 0; i < allAssetBundlePacks.Count; i++)
        {
            if (allAssetBundlePacks[i].isNew && allAssetBundlePacks[i].intrinsicPriority == PackPriority.Foreground)
            {
                num2++;
                if (allAssetBundlePacks[i].state == AssetBundlePackState.State.Loaded)
                {
                    num++;
                }
            }
        }
        if (num2 > 0)
        {
            float num3 = (float)num / (float)num2;
            mandatoryDownloadPerc = num3 + progress / (float)num2;
        }
        else
        {
            mandatoryDownloadPerc = 1f;
        }
    }

    /// <summary>
    /// Hook run once per manifest readiness, after the cache reconciliation and before the server
    /// synch.
    /// </summary>
    protected virtual void OnManifestInitialized()
    {
    }

    /// <summary>
    /// Hook run once when waiting for the manifest exceeds assetBundleInitializationTimeout.
    /// </summary>
    protected virtual void OnTimeouted()
    {
    }

    /// <summary>
    /// The notification hooks below forward to listeners in subscription order; an override that
    /// skips the base call silences those listener callbacks.
    /// </summary>
    protected virtual void FinalizeLoading(AssetBundlePackState packState)
    {
        for (int i = 0; i < allListeners.Count; i++)
        {
            allListeners[i].OnPackageLoadInRAMEnded(packState.packageName);
        }
    }

    protected virtual void InitializeLoading(AssetBundlePackState packState)
    {
        for (int i = 0; i < allListeners.Count; i++)
        {
            allListeners[i].OnPackageLoadInRAMStarted(packState.packageName);
        }
    }

    protected virtual void FinalizeLoadFromCache(AssetBundlePackState packState)
    {
        for (int i = 0; i < allListeners.Count; i++)
        {
            allListeners[i].OnPackageLoadFromCacheEnded(packState.packageName);
        }
    }

    protected virtual void InitializeLoadFromCache(AssetBundlePackState packState)
    {
        for (int i = 0; i < allListeners.Count; i++)
        {
            allListeners[i].OnPackageLoadFromCacheStarted(packState.packageName);
        }
    }

    protected virtual void FinalizeDownloadError(AssetBundlePackState packState)
    {
        for (int i = 0; i < allListeners.Count; i++)
        {
            // Listeners get the text "NULL" when no download operation existed.
            allListeners[i].OnPackageDownloadEnded(packState.packageName, (packState.downloadOp == null) ? "NULL" : packState.downloadOp.error);
        }
    }

    /// <summary>
    /// Hook run for each pack found in the cache during reconciliation, whatever state it had
    /// before.
    /// </summary>
    protected virtual void FinalizePackageCacheHitAtInitialization(AssetBundlePackState packState)
    {
    }

    protected virtual void FinalizeDownloadSuccess(AssetBundlePackState packState)
    {
        for (int i = 0; i < allListeners.Count; i++)
        {
            allListeners[i].OnPackageDownloadEnded(packState.packageName, null);
        }
    }

    protected virtual void InitializeDownload(AssetBundlePackState packState)
    {
        for (int i = 0; i < allListeners.Count; i++)
        {
            allListeners[i].OnPackageDownloadStarted(packState.packageName);
        }
    }

    /// <summary>
    /// Delivers an owed content update at the first page change after a completion notification.
    /// </summary>
    public void UIManager_OnChangingPage(object sender, UIManager.OnChangingPageEventArgs e)
    {
        if (listenerUpdateToDoAtFirstPageChange)
        {
            UpdateListeners();
        }
    }

    /// <summary>
    /// Clears the flag before calling listeners, so a page change triggered from a callback does
    /// not deliver it twice.
    /// </summary>
    public void UpdateListeners()
    {
        listenerUpdateToDoAtFirstPageChange = false;
        for (int i = 0; i < allListeners.Count; i++)
        {
            allListeners[i].OnUpdateContentAllowed();
        }
    }

    /// <summary>
    /// Starts the timer only when none is pending, so repeated requests do not push the synch
    /// further back.
    /// </summary>
    public void RequestSynchBundleIdsWithServer()
    {
        if (SynchDownloadedBundlesIdsWithServer && serverSynchRequestTime < 0f)
        {
            serverSynchRequestTime = Time.time;
        }
    }

    /// <summary>
    /// Sends the numeric ids of packs that have content locally, meaning any state other than None,
    /// DownloadError and Downloading, and that have an id of 0 or more. The pending request is
    /// cleared even when the list is empty and nothing is sent.
    /// </summary>
    public void SynchBundleIdsWithServer()
    {
        if (!SynchDownloadedBundlesIdsWithServer)
        {
            return;
        }
        serverSynchRequestTime = -1f;
        List<int> list = new List<int>();
        for (int i = 0; i < allAssetBundlePacks.Count; i++)
        {
            if (allAssetBundlePacks[i].state != AssetBundlePackState.State.None && allAssetBundlePacks[i].state != AssetBundlePackState.State.DownloadError && allAssetBundlePacks[i].state != AssetBundlePackState.State.Downloading && allAssetBundlePacks[i].packageNumericId >= 0)
            {
                list.Add(allAssetBundlePacks[i].packageNumericId);
            }
        }
        if (list.Count > 0)
        {
            ServerConnection.Instance.SendBundleStatus(list);
        }
    }

    /// <summary>
    /// Re-derives the manager state when connectivity returns.
    /// </summary>
    public void OnConnectionAcquired()
    {
        RecomputeState();
    }

    /// <summary>
    /// Static, so these three methods act on every manager instance together.
    /// </summary>
    public static void PauseAssetBundles()
    {
        pause = true;
    }

    public static bool AreAssetBundlesPaused()
    {
        return pause;
    }

    public static void ResumeAssetBundles()
    {
        pause = false;
    }

    /// <summary>
    /// Resets every field and replaces the pack list, name map and listener list, so calling it
    /// again drops all packs and subscribers. The state starts as MandatoryActivity, or Idle when
    /// asset bundles are disabled.
    /// </summary>
    public void Initialize()
    {
        enableAssetBundles = EnableAssetBundles;
        myState = DownloadManagerState.MandatoryActivity;
        mandatoryDownloadPerc = 0f;
        timeouted = false;
        allListeners = new List<IListener>();
        requestsReceived = 0;
        allAssetBundlePacks = new List<AssetBundlePackState>();
        assetBundlePacksByName = new Dictionary<string, int>();
        nextInitTime = Time.time;
        retryTime = Time.time;
        packOnLoading = -1;
        packOnLoadingFromCache = -1;
        packOnDownloading = -1;
        attachedToUIManager = false;
        initialized = true;
        pendingFinalizeLoadingCallbacks = new List<AssetBundlePackState>();
        mightHaveSomethingToDo = true;
        simulationModeActivitiesCompleted = false;
        if (!enableAssetBundles)
        {
            myState = DownloadManagerState.Idle;
        }
    }

    /// <summary>
    /// Inserts before the first listener with a strictly higher priority, so equal priorities keep
    /// subscription order: existing [1, 3, 3, 5] plus a new 3 lands at index 3, before 5. A
    /// listener already present is ignored.
    /// </summary>
    public void Subscribe(IListener listener)
    {
        if (!initialized)
        {
            Initialize();
        }
        if (allListeners.Count == 0)
        {
            allListeners.Add(listener);
            return;
        }
        if (allListeners.Contains(listener))
        {
            return;
        }
        int priority = listener.GetPriority();
        for (int i = 0; i < allListeners.Count; i++)
        {
            if (allListeners[i].GetPriority() > priority)
            {
                allListeners.Insert(i, listener);
                return;
            }
        }
        allListeners.Add(listener);
    }

    public bool IsSubscribed(IListener listener)
    {
        if (!initialized)
        {
            Initialize();
        }
        return allListeners.Contains(listener);
    }

    public void Unsubscribe(IListener listener)
    {
        if (!initialized)
        {
            Initialize();
        }
        if (allListeners.Contains(listener))
        {
            allListeners.Remove(listener);
        }
    }

    /// <summary>
    /// Opens a request round without naming packs, so the next idle frame in Update still sends
    /// OnCurrentRequestsCompleted.
    /// </summary>
    public void SetNoNewRequests()
    {
        if (enableAssetBundles && !simulationModeActivitiesCompleted)
        {
            requestsReceived++;
            if (!isFulfillingRequest)
            {
                if (myState != DownloadManagerState.MandatoryActivity)
                {
                    DownloadManagerState downloadManagerState10 = myState;
                    myState = DownloadManagerState.MandatoryActivity;
                    if (this.OnDownloadStateChanged != null)
                    {
                        this.OnDownloadStateChanged(this, new OnDownloadStateChangedEventArgs(myState, downloadManagerState10));
                    }
                }
                newContentDownloaded = false;
            }
            mightHaveSomethingToDo = true;
            isFulfillingRequest = true;
        }
    }

    /// <summary>
    /// enableAssetBundles is false until Initialize runs, so a call before Awake returns at the
    /// first check. The call is counted before the empty check, so a null or empty list still
    /// increments requestsReceived.
    /// </summary>
    public void LoadRequest(List<string> packageNames)
    {
        if (!enableAssetBundles || simulationModeActivitiesCompleted)
        {
            return;
        }
        requestsReceived++;
        if (packageNames == null || packageNames.Count <= 0)
        {
            return;
        }
        if (!initialized)
        {
            Initialize();
        }
        // Start of a new request round: enter mandatory work and reset the per-round download
        // bookkeeping.
        if (!isFulfillingRequest)
        {
            if (myState != DownloadManagerState.MandatoryActivity)
            {
                DownloadManagerState downloadManagerState10 = myState;
                myState = DownloadManagerState.MandatoryActivity;
                if (this.OnDownloadStateChanged != null)
                {
                    this.OnDownloadStateChanged(this, new OnDownloadStateChangedEventArgs(myState, downloadManagerState10));
                }
            }
            newContentDownloaded = false;
            lastPackPriority = PackPriority.NotDefined;
            isDownloadingPackWithConsecutiveErrors = false;
        }
        for (int i = 0; i < allListeners.Count; i++)
        {
            allListeners[i].OnRequestReceived();
        }
        for (int j = 0; j < packageNames.Count; j++)
        {
            // New names are appended and indexed. If the manifest is ready they are classified
            // against the cache at once; otherwise they stay None until Update's reconciliation.
            if (!assetBundlePacksByName.ContainsKey(packageNames[j]))
            {
                AssetBundlePackState assetBundlePackState = new AssetBundlePackState(packageNames[j]);
                assetBundlePackState.loadInRam = defaultLoadPackageInRam;
                assetBundlePackState.loadFromCache = defaultLoadPackageFromCache;
                assetBundlePackState.download = defaultDownloadPackage;
                allAssetBundlePacks.Add(assetBundlePackState);
                assetBundlePacksByName.Add(assetBundlePackState.packageName, allAssetBundlePacks.Count - 1);
                if (AssetBundleManager2.IsInitialized(GetManifestName()))
                {
                    if (AssetBundleManager2.BundleBelongsToManifest(GetManifestName(), assetBundlePackState.packageName) && AssetBundleManager2.IsAssetBundleInCache(GetManifestName(), assetBundlePackState.packageName))
                    {
                        assetBundlePackState.state = AssetBundlePackState.State.Cached;
                        assetBundlePackState.isNew = false;
                    }
                    else
                    {
                        assetBundlePackState.isNew = true;
                    }
                }
            }
            else
            {
                // Re-requesting a known pack clears its error points, making a compromised pack
                // eligible again.
                allAssetBundlePacks[assetBundlePacksByName[packageNames[j]]].ResetErrorPoints();
            }
        }
        mightHaveSomethingToDo = true;
        isFulfillingRequest = true;
        RecomputeState();
    }

    /// <summary>
    /// Names in backgroundPrimaryRequests become BackgroundPrimary, names in foregroundRequests
    /// become Foreground (applied second, so a name in both ends Foreground), and every other pack
    /// becomes BackgroundSecondary. With promoteOnly a pack is only ever raised, never lowered.
    /// Unknown names are ignored.
    /// </summary>
    public void SetRequestsPriority(List<string> foregroundRequests, List<string> backgroundPrimaryRequests, bool promoteOnly = false)
    {
        if (!enableAssetBundles)
        {
            return;
        }
        List<int> list = new List<int>();
        if (backgroundPrimaryRequests != null)
        {
            for (int i = 0; i < backgroundPrimaryRequests.Count; i++)
            {
                if (assetBundlePacksByName.ContainsKey(backgroundPrimaryRequests[i]))
                {
                    if (!promoteOnly || allAssetBundlePacks[assetBundlePacksByName[backgroundPrimaryRequests[i]]].intrinsicPriority < PackPriority.BackgroundPrimary)
                    {
                        allAssetBundlePacks[assetBundlePacksByName[backgroundPrimaryRequests[i]]].intrinsicPriority = PackPriority.BackgroundPrimary;
                    }
                    list.Add(assetBundlePacksByName[backgroundPrimaryRequests[i]]);
                }
            }
        }
        if (foregroundRequests != null)
        {
            for (int j = 0; j < foregroundRequests.Count; j++)
            {
                if (assetBundlePacksByName.ContainsKey(foregroundRequests[j]))
                {
                    if (!promoteOnly || allAssetBundlePacks[assetBundlePacksByName[foregroundRequests[j]]].intrinsicPriority < PackPriority.Foreground)
                    {
                        allAssetBundlePacks[assetBundlePacksByName[foregroundRequests[j]]].intrinsicPriority = PackPriority.Foreground;
                    }
                    list.Add(assetBundlePacksByName[foregroundRequests[j]]);
                }
            }
        }
        for (int k = 0; k < allAssetBundlePacks.Count; k++)
        {
            if (!list.Contains(k) && (!promoteOnly || allAssetBundlePacks[k].intrinsicPriority < PackPriority.BackgroundSecondary))
            {
                allAssetBundlePacks[k].intrinsicPriority = PackPriority.BackgroundSecondary;
            }
        }
        mightHaveSomethingToDo = true;
        RecomputeState();
    }

    public bool GetIsRequestInCache(string requestName)
    {
        if (!enableAssetBundles)
        {
            return false;
        }
        if (assetBundlePacksByName.ContainsKey(requestName))
        {
            AssetBundlePackState assetBundlePackState = allAssetBundlePacks[assetBundlePacksByName[requestName]];
            // True for every state that implies a local copy: Cached, Downloaded, Loaded, Loading,
            // LoadingFromCache and Unloading.
            return assetBundlePackState.state == AssetBundlePackState.State.Cached || assetBundlePackState.state == AssetBundlePackState.State.Downloaded || assetBundlePackState.state == AssetBundlePackState.State.Loaded || assetBundlePackState.state == AssetBundlePackState.State.Loading || assetBundlePackState.state == AssetBundlePackState.State.LoadingFromCache || assetBundlePackState.state == AssetBundlePackState.State.Unloading;
        }
        return false;
    }

    public bool GetAreRequestsInRam(List<string> requestNames)
    {
        if (!enableAssetBundles)
        {
            return false;
        }
        // A null or empty list counts as loaded; any unknown name or non-Loaded pack makes the
        // answer false.
        if (requestNames == null)
        {
            return true;
        }
        for (int i = 0; i < requestNames.Count; i++)
        {
            if (assetBundlePacksByName.ContainsKey(requestNames[i]))
            {
                AssetBundlePackState assetBundlePackState = allAssetBundlePacks[assetBundlePacksByName[requestNames[i]]];
                if (assetBundlePackState.state != AssetBundlePackState.State.Loaded)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        return true;
    }

    public bool GetIsRequestInRam(string requestName)
    {
        if (!enableAssetBundles)
        {
            return false;
        }
        if (assetBundlePacksByName.ContainsKey(requestName))
        {
            AssetBundlePackState assetBundlePackState = allAssetBundlePacks[assetBundlePacksByName[requestName]];
            return assetBundlePackState.state == AssetBundlePackState.State.Loaded;
        }
        return false;
    }

    public bool GetIsRequestDownloading(string requestName)
    {
        if (!enableAssetBundles || packOnDownloading < 0)
        {
            return false;
        }
        // Checks only the single download currently tracked by packOnDownloading.
        return allAssetBundlePacks[packOnDownloading].packageName.Equals(requestName);
    }

    public AssetBundlePackState.State GetRequestCurrentState(string requestName)
    {
        if (!enableAssetBundles || !assetBundlePacksByName.ContainsKey(requestName))
        {
            return AssetBundlePackState.State.None;
        }
        return allAssetBundlePacks[assetBundlePacksByName[requestName]].state;
    }

    public UnityEngine.Object[] GetRequestLoadedAssets(string requestName)
    {
        if (!enableAssetBundles)
        {
            return null;
        }
        if (assetBundlePacksByName.ContainsKey(requestName))
        {
            AssetBundlePackState assetBundlePackState = allAssetBundlePacks[assetBundlePacksByName[requestName]];
            // Assets are handed out only while the pack is Loaded and still meant to be in RAM.
            if (assetBundlePackState.state == AssetBundlePackState.State.Loaded && assetBundlePackState.loadInRam && assetBundlePackState.loadingOp != null)
            {
                return assetBundlePackState.loadingOp.allAssets;
            }
        }
        return null;
    }

    public void SetRequestAsDownloadable(string requestName, bool downloadableState = true)
    {
        if (enableAssetBundles && assetBundlePacksByName.ContainsKey(requestName))
        {
            AssetBundlePackState assetBundlePackState = allAssetBundlePacks[assetBundlePacksByName[requestName]];
            assetBundlePackState.download = downloadableState;
            // Raising the flag wakes Update so the changed flag takes effect.
            mightHaveSomethingToDo = true;
        }
    }

    public void SetRequestsAsDownloadable(List<string> requestNames, bool downloadableState)
    {
        if (!enableAssetBundles)
        {
            return;
        }
        for (int i = 0; i < requestNames.Count; i++)
        {
            if (assetBundlePacksByName.ContainsKey(requestNames[i]))
            {
                AssetBundlePackState assetBundlePackState = allAssetBundlePacks[assetBundlePacksByName[requestNames[i]]];
                assetBundlePackState.download = downloadableState;
                mightHaveSomethingToDo = true;
            }
        }
    }

    /// <summary>
    /// A null list is ignored; each name goes through SetRequestLoadInRam with the default
    /// delayUnloads.
    /// </summary>
    public void SetRequestsLoadInRam(List<string> requestsList, bool loadInRamState)
    {
        if (requestsList != null)
        {
            for (int i = 0; i < requestsList.Count; i++)
            {
                SetRequestLoadInRam(requestsList[i], loadInRamState);
            }
        }
    }

    /// <summary>
    /// Turning RAM off for a Loaded pack marks it Unloading. If its load-ended callback is still
    /// queued, that entry is dropped instead of announcing an unload, so listeners always get
    /// matched load and unload events. The unload delay starts only when minTimeBetweenUnloads has
    /// passed since the last unload.
    /// </summary>
    public void SetRequestLoadInRam(string requestName, bool loadInRamState = true, bool delayUnloads = false)
    {
        if (!enableAssetBundles)
        {
            return;
        }
        if (assetBundlePacksByName.ContainsKey(requestName))
        {
            AssetBundlePackState assetBundlePackState = allAssetBundlePacks[assetBundlePacksByName[requestName]];
            assetBundlePackState.loadInRam = loadInRamState;
            if (assetBundlePackState.state == AssetBundlePackState.State.Loaded && !loadInRamState)
            {
                assetBundlePackState.state = AssetBundlePackState.State.Unloading;
                if (pendingFinalizeLoadingCallbacks.Contains(assetBundlePackState))
                {
                    pendingFinalizeLoadingCallbacks.Remove(assetBundlePackState);
                }
                else
                {
                    for (int i = 0; i < allListeners.Count; i++)
                    {
                        allListeners[i].OnPackageUnloadFromRAM(assetBundlePackState.packageName);
                    }
                }
                if (lastUnloadTime < 0f || (float)Time.realtimeSinceStartup - lastUnloadTime > minTimeBetweenUnloads)
                {
                    lastUnloadRequestTime = Time.realtimeSinceStartup;
                }
            }
            else if (assetBundlePackState.state == AssetBundlePackState.State.Unloading && loadInRamState)
            {
                // Turning RAM back on before the unload happens cancels it; listeners were told of
                // the unload, so a load-ended callback is queued through InsertIfNotPresent.
                assetBundlePackState.state = AssetBundlePackState.State.Loaded;
                pendingFinalizeLoadingCallbacks.InsertIfNotPresent(assetBundlePackState);
            }
            mightHaveSomethingToDo = true;
        }
    }

    /// <summary>
    /// Unload(true) also destroys the assets loaded from the bundle. The pack ends Cached whether
    /// or not a bundle was held, and every call in this class passes false, so listeners are
    /// notified elsewhere.
    /// </summary>
    private void UnloadBundle(AssetBundlePackState abps, bool notifyToListeners)
    {
        if (notifyToListeners)
        {
            for (int i = 0; i < allListeners.Count; i++)
            {
                allListeners[i].OnPackageUnloadFromRAM(abps.packageName);
            }
        }
        if (abps.assetBundle != null)
        {
            abps.assetBundle.Unload(true);
            abps.loadingOp = null;
            abps.assetBundle = null;
        }
        abps.state = AssetBundlePackState.State.Cached;
    }

    public void UpdateListenersImmediately()
    {
        if (listenerUpdateToDoAtFirstPageChange)
        {
            UpdateListeners();
        }
    }

    /// <summary>
    /// Nestable: each true call must be matched by a false one, and the counter never goes below
    /// zero.
    /// </summary>
    public void SetUpdateListenersImmediately(bool value)
    {
        if (value)
        {
            updateListenersImmediately++;
        }
        else if (updateListenersImmediately > 0)
        {
            updateListenersImmediately--;
        }
    }

    public void DisableAllUpdateListenersImmediately()
    {
        updateListenersImmediately = 0;
    }

    /// <summary>
    /// Same transitions as SetRequestLoadInRam applied to every pack, with a single unload timer
    /// started for the whole batch; unlike the per-name setters it does not check
    /// enableAssetBundles.
    /// </summary>
    public void SetAllRequestsLoadInRam(bool loadInRamState)
    {
        bool flag = false;
        for (int i = 0; i < allAssetBundlePacks.Count; i++)
        {
            allAssetBundlePacks[i].loadInRam = loadInRamState;
            if (allAssetBundlePacks[i].state == AssetBundlePackState.State.Loaded && !loadInRamState)
            {
                allAssetBundlePacks[i].state = AssetBundlePackState.State.Unloading;
                if (pendingFinalizeLoadingCallbacks.Contains(allAssetBundlePacks[i]))
                {
                    pendingFinalizeLoadingCallbacks.Remove(allAssetBundlePacks[i]);
                }
                else
                {
                    for (int j = 0; j < allListeners.Count; j++)
                    {
                        allListeners[j].OnPackageUnloadFromRAM(allAssetBundlePacks[i].packageName);
                    }
                }
                flag = true;
            }
            else if (allAssetBundlePacks[i].state == AssetBundlePackState.State.Unloading && loadInRamState)
            {
                allAssetBundlePacks[i].state = AssetBundlePackState.State.Loaded;
                pendingFinalizeLoadingCallbacks.InsertIfNotPresent(allAssetBundlePacks[i]);
            }
        }
        if (flag && (lastUnloadTime < 0f || (float)Time.realtimeSinceStartup - lastUnloadTime > minTimeBetweenUnloads))
        {
            lastUnloadRequestTime = Time.realtimeSinceStartup;
        }
        mightHaveSomethingToDo = true;
    }

    public bool GetIsPackLoaded(string packName)
    {
        if (!assetBundlePacksByName.ContainsKey(packName))
        {
            return false;
        }
        return allAssetBundlePacks[assetBundlePacksByName[packName]].state == AssetBundlePackState.State.Loaded;
    }

    /// <summary>
    /// An empty list counts as loaded; these two checks do not consult enableAssetBundles.
    /// </summary>
    public bool GetArePacksLoaded(List<string> packNames)
    {
        for (int i = 0; i < packNames.Count; i++)
        {
            if (!assetBundlePacksByName.ContainsKey(packNames[i]) || allAssetBundlePacks[assetBundlePacksByName[packNames[i]]].state != AssetBundlePackState.State.Loaded)
            {
                return false;
            }
        }
        return true;
    }

    public bool GetMightHaveSomethingToDo()
    {
        return mightHaveSomethingToDo;
    }

    public bool HasAssetBundles()
    {
        if (!enableAssetBundles)
        {
            return false;
        }
        if (!initialized)
        {
            Initialize();
        }
        return allAssetBundlePacks.Count > 0;
    }

    public int GetAssetBundlePacksCount()
    {
        if (!enableAssetBundles)
        {
            return 0;
        }
        if (!initialized)
        {
            Initialize();
        }
        return allAssetBundlePacks.Count;
    }

    /// <summary>
    /// Counts packs still needing the network: None, Downloading and DownloadError, compromised
    /// packs included.
    /// </summary>
    public bool GetHasDownloadsToDo()
    {
        if (!enableAssetBundles)
        {
            return false;
        }
        if (!initialized)
        {
            Initialize();
        }
        int num = 0;
        for (int i = 0; i < allAssetBundlePacks.Count; i++)
        {
            if (allAssetBundlePacks[i].state == AssetBundlePackState.State.None || allAssetBundlePacks[i].state == AssetBundlePackState.State.Downloading || allAssetBundlePacks[i].state == AssetBundlePackState.State.DownloadError)
            {
                num++;
            }
        }
        return num > 0;
    }

    public bool GetHasLoadingToDo(bool countWebDownloadsToo)
    {
        if (!enableAssetBundles)
        {
            return false;
        }
        if (!initialized)
        {
            Initialize();
        }
        int num = 0;
        for (int i = 0; i < allAssetBundlePacks.Count; i++)
        {
            // Counts Cached, Downloaded and Loading packs, plus the network states when
            // countWebDownloadsToo is set.
            if (allAssetBundlePacks[i].state == AssetBundlePackState.State.Cached || allAssetBundlePacks[i].state == AssetBundlePackState.State.Downloaded || allAssetBundlePacks[i].state == AssetBundlePackState.State.Loading || (countWebDownloadsToo && (allAssetBundlePacks[i].state == AssetBundlePackState.State.None || allAssetBundlePacks[i].state == AssetBundlePackState.State.Downloading || allAssetBundlePacks[i].state == AssetBundlePackState.State.DownloadError)))
            {
                num++;
            }
        }
        return num > 0;
    }

    public bool IsAssetBundleManagerInitialized()
    {
        return AssetBundleManager2.IsInitialized(GetManifestName());
    }

    /// <summary>
    /// Clears the manifest so Update reloads it and reruns the reconciliation, and restarts the
    /// timeout clock; a timeout that already fired is not reset here.
    /// </summary>
    public void InvalidateManifest()
    {
        lastManifestInitializationAttemptStartTime = Time.time;
        AssetBundleManager2.SetAssetBundleManifest(GetManifestName(), null);
    }

    public float GetMandatoryPercentage()
    {
        return mandatoryDownloadPerc;
    }

    public bool HasTimeouted()
    {
        return timeouted;
    }

    public DownloadManagerState GetState()
    {
        // The static pause is shown as Paused unless the manager is Idle; fakePause is not
        // reflected.
        if (pause && myState != DownloadManagerState.Idle)
        {
            return DownloadManagerState.Paused;
        }
        return myState;
    }
}
