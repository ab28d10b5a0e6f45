/*
 * Drives one card in a tier or career-stage selection list. Setup and SetupForCareer fill the
 * card's texts, colours, images and download panel from a TierData, and optionally from a
 * CareerStageData. Update then polls each frame whether the tier's content is on the device and
 * switches between a loading spinner and the snapshot images. The card can flip to an info side
 * through a small state machine that UpdateRotation advances: it plays the first half of a flip
 * clip, swaps the visible content, then plays the second half. Button handlers check several
 * gates, then start normal gameplay, start a career stage, or send a friend challenge, depending
 * on IsForCareer and IsForChallenge.
 */
using SoccerNotification;
using UnityEngine;
using UnityEngine.UI;
using AssetBundles2;
using System.Collections.Generic;
using Soccer;
using DALTETEC;
using DALTETEC.Core;
using DALTETEC.Math;

public class UITierItem : MonoBehaviour {
    public Image         tierSnap;
    public Image         tierLogo;
    public Image         titleBg;
    
    public GameObject    taxRootGO;
    public GameObject    onlineRootGO;
    public GameObject    specialPrizeRootGO;
    
    // CAREER goals
    public GameObject      starsRootGO;
    public GameObject      starsContainerGO;
    public GameObject      starsDescriptionGO;
    public Text            tfStarBronze;
    public Text            tfStarSilver;
    public Text            tfStarGold;
    public Text            tfStarBronzeDesc;
    public Text            tfStarSilverDesc;
    public Text            tfStarGoldDesc;
    public Text            tfStarsDescription;
    public Text            tfStageLabel;
    
    public Text          tfTaxValue;
    public Text          tfMedalsLabel;
    public Text          tfTitle;
    public Text          tfChapter;
    public RawImage      careerFlagImage;

    public GameObject	 variationsGo;
    public GameObject	 rulesGo;
    public Image		 variationsBG;
    public Image		 rulesBG;

    // Variations replication
    public GameObject	variationWindIcon;
    public GameObject	variationTargetIcon;
    public GameObject	variationRingIcon;
    public GameObject	variationWallIcon;

    // Rules replication
    public GameObject	ruleTimeIcon;
    public GameObject	ruleLivesIcon;
    public GameObject ruleShotsIcon;

    public Text         tfShotsVar;
    public Text         tfLivesVar;
	public Text         tfTimeVar;

	public GameObject	spIcon;
	public GameObject	mpIcon;
	
    // General layout
    public GameObject    rootGo;
    
    public Text          tfPrizeLabel;
    public Text          tfPrizeValue;
    public GameObject    prizeRoot;
    
    public Text          tfTaxLabel;
    public Text          tfRulesLabel;
    public Text          tfRulesDescr;
    public Text          tfOnlineLabel;
    
    // Clickable button
    public Button        button;

    public GameObject    comingSoonGo;
    public Text          tfComingSoon;
    
	// Career flags
	public Image careerStageFlag;
	public Image careerChallengeFlag;

    // Info layout
    public Image         bgInfoGo;
    public Text          tfInfoPrizeLabel;
    public Text          tfInfoPrizeValue;
    public Text			 tfInfoGameMode;
    public Text          tfInfo;
    public GameObject    prizeInfoRoot;

    public Animation     anim;
    public List<Animation> prizeBounceAnims;

    public GameObject    innerContent;

    public GameObject    downloadingStuff;
    public Text          tfDownloadLabel;
	public Text 		 tfDownloadInfo;
    public UIBar         downloadBar;

    public GameObject    downloadingStuffError;
    public Text          tfDownloadLabelError;
    public Text          tfRetryBtnLabel;

    public GameObject    iconLoadingImages;
    
    public Text          textLoading;

    public GameObject LevelLockObject;
    public LocalizedText tfLocked;
    
    public bool IsForChallenge;

    /// <summary>
    /// Fully transparent white, so a coming-soon card's snapshot disappears while its GameObject
    /// stays active.
    /// </summary>
    public static Color comingSoonSnapColor = new Color(1.0f, 1.0f, 1.0f, 0f);
    /// <summary>
    /// Translucent dark title colour for coming-soon cards; each 0–255 channel is divided by 255 to
    /// get Unity's 0–1 colour range.
    /// </summary>
    public static Color comingSoonBgColor   = new Color(43.0f / 255.0f, 60.0f / 255.0f, 78.0f / 255.0f, 75.0f / 255.0f);

	public bool IsForCareer;
    
    
    /// <summary>
    /// Assigned by Setup and read by the press handlers, Update and GetTierData; it stays null
    /// until the first Setup, which is why Update checks it.
    /// </summary>
    private TierData internalData;
    /// <summary>
    /// Only SetupForCareer assigns this; RefreshForCareer and the career branches reuse the stored
    /// value.
    /// </summary>
    private CareerStageData careerStageData;
    /// <summary>
    /// Null when set up through SetupForCareer; it is dereferenced only in the plain tier path of
    /// Signal_OnPressed.
    /// </summary>
    private GameObject tiersScroller;
    
    /// <summary>
    /// Normal and Infoes are the two resting sides. The other two states are transitions, and each
    /// one runs tier_rot_to_infoes followed by tier_rot_to_infoes2.
    /// </summary>
    enum TierRotState {
        Normal,
        RotatingToInfoes,
        Infoes,
        RotatingToNormal
    }

    private TierRotState tierRotState;
    /// <summary>
    /// Set when the scroller's focused item changes while the card is still rotating toward its
    /// info side. UpdateRotation then starts the flip back as soon as the info side is reached, and
    /// clears the flag once the card is Normal again.
    /// </summary>
    private bool haveToRestoreRot;

	public bool btnsEnabled;
	/// <summary>
	/// Besides gating presses, the setter enables or disables every prize bounce Animation
	/// component, so those animations run only while the buttons are enabled.
	/// </summary>
	public bool BtnsEnabled {
		get {
			return btnsEnabled;
		}
		set {
			btnsEnabled = value;
			
			for(int i=0; i<prizeBounceAnims.Count; i++) {
				prizeBounceAnims[i].enabled = value;
			}	
		}
	}

    /// <summary>
    /// Download operation matched to this tier during Setup or OnRefreshTiersDownloads; it is only
    /// read to turn progress into a bar value and label.
    /// </summary>
    private AssetBundles2.AssetBundleDownloadOperation tierDownloadOp;
    
    /// <summary>
    /// The prize row is shifted left by half an estimated width of preferredWidth × 1.4 + 100. For
    /// example, a text width of 200 gives 380, so the local x becomes −190, while y and z are kept.
    /// </summary>
    private void UpdatePrizeAlignment() {
        float snapSize = (tfPrizeValue.preferredWidth * 1.4f + 100.0f);

        prizeRoot.transform.localPosition = new Vector3(-snapSize * 0.5f, prizeRoot.transform.localPosition.y, prizeRoot.transform.localPosition.z);
    }
    
    private void UpdatePrizeInfoAlignment() {
    }

	/// <summary>
	/// False until a snapshot sprite is found, or until the card turns out to be coming-soon;
	/// SetupTierImages uses it to decide whether the loading indicator shows.
	/// </summary>
	bool imagesReady;
	/// <summary>
	/// True while SetupTierImages could not find a snapshot sprite. For career cards, Update keeps
	/// spinning the loading icon while it is set, and it is cleared only when a later
	/// SetupTierImages finds the sprite.
	/// </summary>
	bool toCheckPackage;
	
	/// <summary>
	/// Multi stages build on their own multiplayer tier's data, and every other stage type uses
	/// tier 1's data. careerStageData and IsForCareer are stored before calling Setup, because
	/// Setup reads both of them for the entry fee and the snapshot lookup. Afterwards, the flag
	/// texture comes from the stadium configuration of the chapter that UICareer3DPage currently
	/// shows, and it is left unchanged if there is no such page, chapter or configuration.
	/// </summary>
	public void SetupForCareer(CareerStageData careerStageData)
	{
		int tierID = careerStageData.stageType == CareerManager.CareerStageTypes.multi ? careerStageData.multiPlayerTierId : 1;
        TierData data = ConfigurationManager.Instance.tiersData[tierID];
		this.careerStageData = careerStageData;
		IsForCareer = true;

		Setup(data, null, true);
        if (IsForCareer)
        {
			CareerChapterUiData chapter = null;
			UICareer3DPage page = FindObjectOfType<UICareer3DPage>();
			if(page != null)
				chapter = page.GetCurrentVisualizedChapter();
			
			if(chapter != null)
			{
				StadiumPersonalization.StadiumConfiguration config = Manager<StadiumPersonalization>.Get().GetStadiumConfiguration(chapter.configurationId);
				if(config != null)
				{
					careerFlagImage.texture = config.smallFlagTexture;
				}
			}
        }
	}

    /// <summary>
    /// Non-career entry point used by the tier scroller.
    /// </summary>
    public void Setup(TierData data, GameObject scrollerGO) {
        Setup(data, scrollerGO, false);
    }
	
    /// <summary>
    /// Resets the card to its unflipped front side with no download panel, stores the data, and
    /// fills either the coming-soon layout or the normal layout. When isForCareer is true, the
    /// career block then overrides many of the normal values, so the order of the two blocks
    /// matters.
    /// </summary>
    public void Setup(TierData data, GameObject scrollerGO, bool isForCareer) {
        // Cleared so that an operation from an earlier Setup call cannot carry over when no
        // download matches this tier.
        tierDownloadOp = null;
        
        // reset to unflipped
        innerContent.SetActive(true);
        downloadingStuff.SetActive(false);
        downloadingStuffError.SetActive(false);
        // The flip state is reset together with the visible content so that UpdateRotation and
        // OnEnable never act on a state that disagrees with the shown side.
        tierRotState = TierRotState.Normal;
        button.gameObject.SetActive(true);
        GameUtils.Reset(anim);
        
        
        internalData = data;
        tiersScroller = scrollerGO;
		
        // Forces SetupTierImages to treat the snapshot as not yet loaded for the newly assigned
        // data.
        imagesReady = false;		//<- Reload snaps

		// Load level
		if (tfLocked != null)
		{
			// Fills the "$1" placeholder of the lock message with the tier's required level.
			tfLocked.SetLocalizationId("unlocks_at_level", "$1", data.levelLock.ToString());
		}
        
        tfDownloadInfo.text = LocalizationManager.Instance.GetLocaleString("menu_downloading");
            
        // Coming-soon cards skip the download lookup and the images, and are marked imagesReady so
        // that no loading indicator appears.
        if (internalData.isComingSoon)
        {
            comingSoonGo.SetActive(true);
            rootGo.SetActive(false);
            
            tfComingSoon.text = LocalizationManager.Instance.GetLocaleString("tier_comingsoon");
            
            titleBg.color = comingSoonBgColor;
            tierSnap.color = comingSoonSnapColor;
			
			imagesReady = true;
			
            iconLoadingImages.SetActive(false);
            if (textLoading != null) textLoading.gameObject.SetActive(false);
        }
        else {
            int currentTierId;
            // The download already in progress is preferred when its tier maps to the same bundle
            // name as this tier, so tiers are compared by bundle name rather than by id. Otherwise
            // the card asks for any operation on its own bundle.
            AssetBundleDownloadOperation downloadOp = Manager<DownloadsManager>.Get().GetCurrentDownloadOperation(out currentTierId);
            if (downloadOp != null && ConfigurationManager.Instance.GetTierName(currentTierId) == ConfigurationManager.Instance.GetTierName(internalData.id)) {
                tierDownloadOp = downloadOp;
            }
            else {
                string tierBundleName = ConfigurationManager.Instance.GetTierName(internalData.id);
                
                AssetBundleDownloadOperation tierOp = Manager<DownloadsManager>.Get().GetAssetBundleDownloadOperation(tierBundleName);
                
                if (tierOp != null)
                {
                    tierDownloadOp = tierOp;
                }
            }
            
            // conditions don't guarantee a download being performed (for example, checksums might match, and there might be nothing to do)
            if (tierDownloadOp != null)
            {
                // Progress in the 0–1 range is scaled to a percentage and rounded up; for example,
                // 0.421 gives 42.1 and then 43. When the rounded value is exactly 50, the bar and
                // label are left as they were.
                float newDownloadPercentage = Mathf.CeilToInt(tierDownloadOp.progress * 100.0f);
                if (newDownloadPercentage != 50f) {
                    downloadBar.SetValue(Mathf.CeilToInt(tierDownloadOp.progress * 100.0f), 100f);
                    tfDownloadLabel.text = LocalizationManager.Instance.GetLocaleString("menu_downloading") + ": " + (int)newDownloadPercentage + "%";
                }
                
                // Hides the card content and shows the downloading panel for as long as the
                // operation was found.
                ShowDownloading();
            }
            
            comingSoonGo.SetActive(false);
            rootGo.SetActive(true);
                          
            // The title colour comes from UIData; the career block later replaces it with the
            // chapter's colour.
            titleBg.color  = Manager<UIData>.Get().GetTierTitleColor(internalData);
            tierSnap.color = Color.white;

            // We don't load this until this tier data (screenshot, etc) is loaded into cache
            tierSnap.sprite = null;

            if (tfTitle != null) {
                tfTitle.text = LocalizationManager.Instance.GetLocaleString("tier_item_title");
                // "$" in the localized title is replaced by the tier's number.
                tfTitle.text = tfTitle.text.Replace("$", internalData.TierId.ToString());
            }

            string tmpPrizeValueLabel = LocalizationManager.Instance.GetLocaleString("tier_prize");
            tmpPrizeValueLabel = tmpPrizeValueLabel.Replace("$", StringUtils.FormatGroupSeparator(data.prize));
            tfPrizeValue.text = tmpPrizeValueLabel;
            
            // Reads the IsForCareer field, which SetupForCareer sets before calling Setup, to
            // choose between the stage fee and the tier fee.
            tfTaxLabel.text = LocalizationManager.Instance.GetLocaleString("tier_fee") + ": " + StringUtils.FormatGroupSeparator(IsForCareer ? careerStageData.entryFee : data.entryFee);
            
            if (tfOnlineLabel != null) {
                tfOnlineLabel.text = LocalizationManager.Instance.GetLocaleString("tier_players_online") + ": " + StringUtils.FormatGroupSeparator(data.GetTierDisplayPopulation());
            }
            
            // Either shows the cached snapshot and logo, or switches the card to its loading
            // state.
            SetupTierImages();

			if (tfRulesLabel != null)
			{
				tfRulesLabel.text = LocalizationManager.Instance.GetLocaleString("tier_rules") + ": ";
			}

			// Penalty-kick and target-race tiers look up their rules text with the key displayName
			// + "_rules". Other gameplay types leave tfRulesDescr unchanged here.
			if(internalData.gameplayType == GameManager.GameplayTypes.Penaltykick)
			{
				tfRulesDescr.text = LocalizationManager.Instance.GetLocaleString(data.displayName + "_rules");
			}
			else if(internalData.gameplayType == GameManager.GameplayTypes.TargetRace)
			{
				tfRulesDescr.text = LocalizationManager.Instance.GetLocaleString(data.displayName + "_rules");
			}
            
            UpdatePrizeInfoAlignment();

			// Optional lock overlay: while the player's level is below levelLock, the overlay
			// shows and the main button cannot be clicked.
			if (LevelLockObject != null)
			{
				if(PlayerData.Instance.userData.level < data.levelLock)
				{
					LevelLockObject.SetActive(true);
					button.interactable = false;
				}
				else
				{
					LevelLockObject.SetActive(false);
					button.interactable = true;
				}
			}
		}
        
		if(isForCareer)
		{
            // Prize and fee rows are shown only for multi stages; the special-prize and online
            // rows are hidden for every career card.
            bool isAMulti = careerStageData.stageType == CareerManager.CareerStageTypes.multi;
			CareerChapterUiData currentChapter = CareerManager.Instance.GetChapterUIData(careerStageData.chapterID);
			titleBg.color = currentChapter.tierLogoColor;

            prizeRoot.gameObject.SetActive(isAMulti);
            taxRootGO.gameObject.SetActive(isAMulti);
            specialPrizeRootGO.gameObject.SetActive(false);
			onlineRootGO.gameObject.SetActive(false);
			
			starsRootGO.gameObject.SetActive(true);
			starsDescriptionGO.gameObject.SetActive(false);
			tfStarsDescription.text = LocalizationManager.Instance.GetLocaleString("stars_intro_description");


			tfTaxValue.text = LocalizationManager.Instance.GetLocaleString("tier_fee") + ": " + StringUtils.FormatGroupSeparator(IsForCareer ? careerStageData.entryFee : data.entryFee);
			
			starsContainerGO.gameObject.SetActive(true);
			starsDescriptionGO.gameObject.SetActive(false);
			
            // flag that represents if it is a stage or a challenge
            careerChallengeFlag.gameObject.SetActive(!isAMulti);

	
			tfStageLabel.text = careerStageData.ID.ToString();
				
			tfPrizeValue.text = LocalizationManager.Instance.GetLocaleString("tier_prize");
			tfPrizeValue.text = tfPrizeValue.text.Replace("$", StringUtils.FormatGroupSeparator(careerStageData.winPrize));
				
			// Fills the placeholders $1 to $3 with the bronze threshold, the time limit and the
			// lives limit, truncated to int. This requires StarsDataList to have at least one
			// entry, and the star texts below index entries 0 to 2.
			tfMedalsLabel.text = LocalizationManager.Instance.GetLocaleString(careerStageData.infoDescrId);
			tfMedalsLabel.text = tfMedalsLabel.text.Replace("$1", StringUtils.FormatGroupSeparator(careerStageData.StarsDataList[0].value));
			tfMedalsLabel.text = tfMedalsLabel.text.Replace("$2", StringUtils.FormatGroupSeparator((int)careerStageData.minigameData.timeLimit));
			tfMedalsLabel.text = tfMedalsLabel.text.Replace("$3", StringUtils.FormatGroupSeparator((int)careerStageData.minigameData.lifesLimit));

            // multiplayer activation
            if (isAMulti) {
                if (data.gameplayType == GameManager.GameplayTypes.TargetRace) {
                    string msg = LocalizationManager.Instance.GetLocaleString("career_intro_medal_points");
                    string starBronze = (careerStageData.StarsDataList[0].value == 0) ? LocalizationManager.Instance.GetLocaleString("win_label") : msg.Replace("$1", careerStageData.StarsDataList[0].value.ToString());
                    string starSilver = msg.Replace("$1", careerStageData.StarsDataList[1].value.ToString());
                    string starGold = msg.Replace("$1", careerStageData.StarsDataList[2].value.ToString());
                    tfStarBronzeDesc.text = starBronze;
                    tfStarSilverDesc.text = starSilver;
                    tfStarGoldDesc.text = starGold;
                }
                else {
                    // For the goals-conceded wording, a gold threshold of 0 uses its own localized
                    // string instead of inserting the number.
                    string msg = LocalizationManager.Instance.GetLocaleString("career_intro_medal_goals_conceded");
                    string starBronze = (careerStageData.StarsDataList[0].value == 0) ? LocalizationManager.Instance.GetLocaleString("win_label") : msg.Replace("$1", careerStageData.StarsDataList[0].value.ToString());
                    string starSilver = msg.Replace("$1", careerStageData.StarsDataList[1].value.ToString());
                    string starGold   = (careerStageData.StarsDataList[2].value == 0) ? LocalizationManager.Instance.GetLocaleString("career_intro_medal_goals_conceded_zero") : msg.Replace("$1", careerStageData.StarsDataList[2].value.ToString());
                    tfStarBronzeDesc.text = starBronze;
                    tfStarSilverDesc.text = starSilver;
                    tfStarGoldDesc.text = starGold;
                }
            }else{
				// The message key depends on the minigame type. The Crossbar branch and the
				// fallback branch also replace any remaining bare "$" in the medals label with the
				// bronze threshold.
				MiniGameData minigameData = careerStageData.minigameData;
                string msg = string.Empty;
                string starBronze = string.Empty;
                string starSilver = string.Empty;
                string starGold = string.Empty;
                if(minigameData.minigameType == GameplayManager.MiniGameType.Accuracy) {
                    msg = LocalizationManager.Instance.GetLocaleString("career_intro_medal_points");
                }else if(minigameData.minigameType == GameplayManager.MiniGameType.Crossbar) {
                    tfMedalsLabel.text = tfMedalsLabel.text.Replace("$", careerStageData.StarsDataList[0].value.ToString());
                    msg = LocalizationManager.Instance.GetLocaleString("career_intro_medal_crossbar_challenge");
                }else if (minigameData.minigameType == GameplayManager.MiniGameType.BoxTakedown){
                    msg = LocalizationManager.Instance.GetLocaleString("career_intro_medal_points");
                }else{
                    tfMedalsLabel.text = tfMedalsLabel.text.Replace("$", careerStageData.StarsDataList[0].value.ToString());
                    msg = LocalizationManager.Instance.GetLocaleString("career_intro_medal_saves");
                }
				
				starBronze = (careerStageData.StarsDataList[0].value == 0) ? LocalizationManager.Instance.GetLocaleString("win_label") : msg.Replace("$1", careerStageData.StarsDataList[0].value.ToString());
				starSilver = msg.Replace("$1", careerStageData.StarsDataList[1].value.ToString());
				starGold = msg.Replace("$1", careerStageData.StarsDataList[2].value.ToString());
				tfStarBronzeDesc.text = starBronze;
				tfStarSilverDesc.text = starSilver;
				tfStarGoldDesc.text = starGold;
			}
			
			if (tfTitle != null) {
				tfTitle.text = LocalizationManager.Instance.GetLocaleString(careerStageData.infoTitleId);
			}
			
			// Restores full scale and clears starsDescriptionAnimated so the stars info button
			// responds again, even if an earlier ShowingMedalDescription run did not finish.
			starsRootGO.transform.localScale = Vector3.one;
			starsDescriptionAnimated = false;
			
			// Mini stages build the rules text from either the lives limit or the time limit, then
			// append each active modifier after ", ", for example "…60, wind, walls". Goalkeeper
			// games then replace the whole text with the shot count, which drops those appended
			// parts.
			if (careerStageData.stageType == CareerManager.CareerStageTypes.mini) {
                MiniGameData minigameData = careerStageData.minigameData;
                if (minigameData.useLifesLimit) {
                    tfRulesDescr.text = LocalizationManager.Instance.GetLocaleString("career_intro_rules_challenge_lives");
                    tfRulesDescr.text = tfRulesDescr.text.Replace("$", StringUtils.FormatGroupSeparator(careerStageData.minigameData.lifesLimit));
                }else{
                    tfRulesDescr.text = LocalizationManager.Instance.GetLocaleString("career_intro_rules_challenge_time");
                    tfRulesDescr.text = tfRulesDescr.text.Replace("$", StringUtils.FormatGroupSeparator((int)careerStageData.minigameData.timeLimit));
                }
                
                if(minigameData.useWind)
                    tfRulesDescr.text += ", " + LocalizationManager.Instance.GetLocaleString("career_intro_rules_wind");
                
                if(minigameData.useMovingTargets)
                    tfRulesDescr.text += ", " + LocalizationManager.Instance.GetLocaleString("career_intro_rules_moving_targets");
                    
                if(minigameData.useWall)
                    tfRulesDescr.text += ", " + LocalizationManager.Instance.GetLocaleString("career_intro_rules_walls");

                if(minigameData.minigameType == GameplayManager.MiniGameType.Goalkeeper)
                {
                    tfRulesDescr.text = LocalizationManager.Instance.GetLocaleString("career_intro_rules_shots");
                    tfRulesDescr.text = tfRulesDescr.text.Replace("$", StringUtils.FormatGroupSeparator(careerStageData.minigameData.redBlueConfig.shotCount));
                }
            }
		}
	}

	/// <summary>
	/// Rebuilds the card from the stored stage data, so SetupForCareer must have run at least once
	/// before.
	/// </summary>
	public void RefreshForCareer()
	{
		SetupForCareer(careerStageData);
	}
	
	bool starsDescriptionAnimated;
	/// <summary>
	/// Runs two phases of 0.2 s each, timed by the UI time source. The first phase squeezes the
	/// stars panel's x scale from 1 to 0 with a cubic ease-in. The middle step swaps which of the
	/// stars container and the description is active. The second phase grows x from 0 back to 1
	/// with a cubic ease-out. The easing calls take elapsed time, start value, change and duration.
	/// When wasShowingText is true, the description was visible, so the container comes back.
	/// </summary>
	System.Collections.IEnumerator ShowingMedalDescription(bool wasShowingText)
	{
		starsDescriptionAnimated = true;
		
		float duration = 0.2f;
		float scaleX = 1.0f;
		
		float time = duration;
		while(time > 0)
		{
			yield return null;
			time -= UIManager.Instance.UITimeSource.DeltaTime;
			scaleX = DALTETECEasing.EaseInCubic(duration - time, 1.0f, -1.0f, duration);
			
			starsRootGO.transform.localScale = new Vector3(scaleX, 1.0f, 1.0f);
		}
		
		starsRootGO.transform.localScale = new Vector3(1.0f, 0.0f, 1.0f);
		
		starsContainerGO.gameObject.SetActive(wasShowingText);
		starsDescriptionGO.gameObject.SetActive(!wasShowingText);
		
		time = duration;
		while(time > 0)
		{
			yield return null;
			time -= UIManager.Instance.UITimeSource.DeltaTime;
			scaleX = DALTETECEasing.EaseOutCubic(duration - time, 0.0f, 1.0f, duration);
			
			starsRootGO.transform.localScale = new Vector3(scaleX, 1.0f, 1.0f);
		}
		
		starsRootGO.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		
		starsDescriptionAnimated = false;
	}
    
    /// <summary>
    /// The CanvasGroup may be absent, which is why Update null-checks it. Both flip clips run at
    /// 3.5 times their normal speed.
    /// </summary>
    void Awake() {
        myCanvasGroup = GetComponent<CanvasGroup>();
            
        // quicken flip animations
        anim["tier_rot_to_infoes"].speed = 3.5f;
        anim["tier_rot_to_infoes2"].speed = 3.5f;
        
        // reset to unflipped
        innerContent.SetActive(true);
        downloadingStuff.SetActive(false);
        downloadingStuffError.SetActive(false);
    }
    
    // Info...
    //
    public TierData GetTierData() {
        return internalData;
    }
    
    /// <summary>
    /// When the card is re-enabled part-way through a flip, the flip is completed at once instead
    /// of being resumed. The target side's content is shown, the resting state is set, and the
    /// second clip is sampled at its last frame and then stopped.
    /// </summary>
    void OnEnable() {
        if (tierRotState != TierRotState.Normal && tierRotState != TierRotState.Infoes) {
            if (tierRotState == TierRotState.RotatingToInfoes) {
                SwapCardForInfo(true);
                tierRotState = TierRotState.Infoes;
            }
            else if (tierRotState == TierRotState.RotatingToNormal) {
                SwapCardForInfo(false);
                tierRotState = TierRotState.Normal;
            }
            
            // 100% flip
            anim.Play("tier_rot_to_infoes2");
            anim["tier_rot_to_infoes2"].normalizedTime = 1.0f;
            anim.Sample();
            anim.Stop();
        }
    }
    
    /// <summary>
    /// When the scroller's focused item changes, a card showing its info side flips back. A card
    /// still rotating toward info is flagged, so it flips back once it arrives. Cards that are
    /// Normal or already returning are left alone.
    /// </summary>
    public void OnScrollerActualItemChanged() {
        if ((tierRotState != TierRotState.Normal) && (tierRotState != TierRotState.RotatingToNormal)) {
            if (tierRotState == TierRotState.Infoes) {
                StartRotToNormal();
            }
            else {
                haveToRestoreRot = true;
            }
        }
    }

    /// <summary>
    /// Updates only the progress bar and label, and only when the current download maps to this
    /// tier's bundle name; whether the download panel is shown is not changed here.
    /// </summary>
    public void OnRefreshTiersDownloads() {
        int currentTierId;
        AssetBundleDownloadOperation downloadOp = Manager<DownloadsManager>.Get().GetCurrentDownloadOperation(out currentTierId);
        if (downloadOp != null && ConfigurationManager.Instance.GetTierName(currentTierId) == ConfigurationManager.Instance.GetTierName(internalData.id)) {
            tierDownloadOp = downloadOp;

            float newDownloadPercentage = Mathf.CeilToInt(tierDownloadOp.progress * 100.0f);
            if (newDownloadPercentage != 50f) {
                downloadBar.SetValue(Mathf.CeilToInt(tierDownloadOp.progress*100.0f), 100f);
                tfDownloadLabel.text = LocalizationManager.Instance.GetLocaleString("menu_downloading") + ": " + (int)newDownloadPercentage + "%";
            }
        }
    }
    
    /// <summary>
    /// Shows the downloading panel in place of the card content, with the plain "downloading"
    /// label.
    /// </summary>
    private void ShowDownloading() {
        innerContent.SetActive(false);
        downloadingStuff.SetActive(true);
        tfDownloadLabel.text = LocalizationManager.Instance.GetLocaleString("menu_downloading");
        downloadingStuffError.SetActive(false);
    }
    
    /// <summary>
    /// Shows the error panel with its retry label, hiding both the content and the progress panel.
    /// </summary>
    private void ShowDowloadingError() {
        innerContent.SetActive(false);
        downloadingStuff.SetActive(false);
        tfDownloadLabelError.text = LocalizationManager.Instance.GetLocaleString("tier_download_error");
        tfRetryBtnLabel.text      = LocalizationManager.Instance.GetLocaleString("network_error_retry");
        downloadingStuffError.SetActive(true);
    }
    
    // Snap etc downloads...
    //

    public void SetTierSnapSprite(Sprite sprite) {
        tierSnap.sprite = sprite;
    }
    
    /// <summary>
    /// Does nothing when the logo image or the sprite is null. Otherwise it shows the logo and
    /// resizes it to the sprite's native pixel size.
    /// </summary>
    private void SetTierLogoSprite(Sprite sprite) {
        if (tierLogo != null && sprite != null) {
            tierLogo.sprite = sprite;
            tierLogo.gameObject.SetActive(true);
            tierLogo.SetNativeSize();
        }
    }
    
    // Input handling...
    //
    
    public void Signal_OnStarsInfoRelease()
    {
        // Ignored while the medal flip coroutine runs, so that two runs never fight over the
        // panel's scale.
        if(starsDescriptionAnimated)
            return;
        
        GameAudioManager.Instance.PlaySound("click");
        
        StartCoroutine(ShowingMedalDescription(starsDescriptionGO.activeInHierarchy));
    }
    
    /// <summary>
    /// The gates are checked in this order: global input, BtnsEnabled, coming-soon, content present
    /// on the device, then the tutorial redirect, affordability and flip state. Because the
    /// affordability check comes before the flip check, pressing a card that is mid-flip still
    /// opens the shop when coins are short.
    /// </summary>
    public void Signal_OnPressed() {
        if (!UIRoot.InputsEnabled) {			
			return;
		}
		
		if(!BtnsEnabled){
			return;
		}

        if (internalData.isComingSoon)
            return;
        
        if (!internalData.IsTierRedyOnDevice()) {
            return;
        }
		
        // Check penalty kick tutorial completion...
        //
        if (internalData.gameplayType == GameManager.GameplayTypes.Penaltykick && !IsForCareer && !IsForChallenge) {
            if (Manager<TutorialManager>.Get().IsInTutorial() && !Manager<TutorialManager>.Get().GetStateDone(typeof(GoalkeepingTutorial))) {
                Manager<TutorialManager>.Get().GoToState(typeof(GoalkeepingTutorial));
            }
            else if (Manager<TutorialManager>.Get().IsInTutorial() && !Manager<TutorialManager>.Get().GetStateDone(typeof(MatchWithBotFreeKicks))) {
                Manager<TutorialManager>.Get().GoToState(typeof(MatchWithBotFreeKicks));
            }
        }
        
        // Check if we have the required money...
		bool isExternal = (internalData.package != StagePackage.Local);

        if(!PlayerData.Instance.CanAfford(CostData.CurrencyType.SoftCurrency, IsForCareer?careerStageData.entryFee:internalData.entryFee)) {
        	// If the front popup is already the shop, that popup is told about the missing coins;
        	// otherwise the shop page is pushed and opened on the coins area.
        	if(UIManager.Instance.FrontPopup != null && UIManager.Instance.FrontPopup.GetComponent<UIShopPopup>() != null) {
                UIManager.Instance.FrontPopup.GetComponent<UIShopPopup>().OnNotEnoughSoftCurrency();
            }
            else {
                UIShopScrollerPage.areaToBeShownAtStartup = "Coins";
                UIShopScrollerPage.shopOpenedFromFooter = false;
                UIManager.Instance.PushPopup("ShopScrollerPage");
            }
            return;
        }
		
        if (tierRotState != TierRotState.Normal) {
            return;
        }
        
        GameAudioManager.Instance.PlaySound("click");
        
        // Push into gameplay...
		if(IsForCareer)
		{
            if (PlayWithFriendsManager.Instance.ChallengeActive) {
                PlayWithFriendsManager.Instance.ChallengeActive = false;
            }
			GameManager.Instance.CurrentCareerStageData = careerStageData;

            // HERE is where we determine it is a multiplayer career
			GameManager.Instance.CurrentTierId = careerStageData.multiPlayerTierId;
			TierData tierData = ConfigurationManager.Instance.tiersData[GameManager.Instance.CurrentTierId];
			
			UIMatchMakingPage.StageToLoad = tierData.stageName;
			UIMatchMakingPage.StageIsExternal = tierData.package != StagePackage.Local;
           
			UIRoot.Instance.RemoveCareerTierPanel();

			// Records the stage's stars before the game and the next stage's state.
			// NextStageWasLocked is true when this stage has never been played or there is no next
			// stage, and NextStageWas is the next stage's ID, or −1 when there is none.
			var careerManager = CareerManager.Instance;
			careerManager.StageStarsBeforeGame = careerStageData.stars;
			careerManager.NextStageWasLocked = !careerStageData.AlreadyPlayed() || careerManager.GetNextStage(careerStageData) == null;
            if(careerManager.GetNextStage(careerStageData) != null)
            {
    			careerManager.NextStageWas = careerManager.GetNextStage(careerStageData).ID;
            }else{
                careerManager.NextStageWas = -1;
            }
			GameManager.Instance.StartGameplay(tierData, tierData.id);
		}else if(IsForChallenge){
			// Puts the friend on cooldown for the "challengeFriendCooldown" general parameter,
			// defaulting to 60, added as seconds to the current local time, then sends the match
			// request for this tier.
			PlayWithFriendsManager.Instance.SetFriendCooldown(GameManager.Instance.ChallengingFriendInfo.user_id, System.DateTime.Now.AddSeconds(ConfigurationManager.Instance.GetGeneralParameter("challengeFriendCooldown", 60)));
			PlayWithFriendsManager.Instance.SendMatchWithFriendsRequest(GameManager.Instance.ChallengingFriendInfo.user_id, internalData.id);

			NotificationsManager.Instance.EnqueueNotification(new ChallangeSentNotifData(GameManager.Instance.ChallengingFriendInfo, 0, 2.0f));
            
            if (SoccerAnalyticsEvents.Instance != null)
            {
                SoccerAnalyticsEvents.Instance.OnFacebookChallengeSend(internalData.gameplayType.Equals(GameManager.GameplayTypes.Penaltykick), internalData.id);
            }
            
            if (SoccerAdjust.Instance != null)
            {
                SoccerAdjust.Instance.OnPlayWithFriendChallengeSent();
            }

			// First returns to the career or main page, then moves on to the page recorded in
			// UIChallengeTiersPage.backTo when it names the friends page or the leaderboard popup.
			if (GameManager.isInCareerMode || GameManager.wasInCareerModeBefore)
			{
				GameManager.Instance.OnChangingToPage("Career3DPage");
				UIManager.Instance.GoToPage("Career3DPage");
			}
			else
			{	
				GameManager.Instance.OnChangingToPage("MainPage");
	            UIManager.Instance.GoToPage("MainPage");
			}
			
			if(UIChallengeTiersPage.backTo.Equals("PlayWithFriendsPage"))
			{
				UIPlayWithFriendsPage.requestedSection = UIPlayWithFriendsPage.Sections.playSection;
				
				GameManager.Instance.OnChangingToPage("PlayWithFriendsPage");
                UIManager.Instance.GoToPage("PlayWithFriendsPage");
			}
			else if(UIChallengeTiersPage.backTo.Equals("LeaderboardPopup"))
			{
				UILeaderboardPopup.NoEnterAnim = true;
				UIRoot.Instance.RemoveChallengeFriendTierPanel();
				UIManager.Instance.PushPopup("LeaderboardPopup");
			}
		}else {
            if (PlayWithFriendsManager.Instance.ChallengeActive) {
                PlayWithFriendsManager.Instance.ChallengeActive = false;
            }

			// The plain tier path: sets the current tier and the stage to load, then starts
			// gameplay with this tier's data and id.
			GameManager.Instance.CurrentTierId = internalData.id;
			
			UIMatchMakingPage.StageToLoad      = internalData.stageName;
			UIMatchMakingPage.StageIsExternal  = isExternal;
			int tierId = internalData.id;
		   
			GameManager.Instance.StartGameplay(internalData, tierId);
			
			// Tutorial and shootout games go straight to the in-game page, and other types only
			// hide the scroller. Either way the scroller must be set and must carry a
			// UITiersScroller so that its position can be saved.
			if (GameManager.Instance.GameplayTypeForOffgame == GameManager.GameplayTypes.Tutorial || GameManager.Instance.GameplayTypeForOffgame == GameManager.GameplayTypes.Shootout) {
                Manager<UIManager>.Get().GoToPage("IngamePage");
			}else{
                tiersScroller.SetActive(false);
			}

            UITiersPage.GoneInPlaying = true;
            tiersScroller.GetComponent<UITiersScroller>().SaveLastScrollerIdx();
		}
    }
    
    /// <summary>
    /// Only a card on its front side can start flipping to the info side.
    /// </summary>
    public void Signal_OnInfoPressed() {
        if (!UIRoot.IsInputValid) {
            return;
        }
		
		if(!BtnsEnabled){
			return;
		}
        
        if (tierRotState == TierRotState.Normal) {
            GameAudioManager.Instance.PlaySound("click");
            StartRotToInfoes();
        }
    }
    
    /// <summary>
    /// Only a card fully on its info side can flip back.
    /// </summary>
    public void Signal_OnCloseInfoPressed() {
        if (tierRotState == TierRotState.Infoes) {
            GameAudioManager.Instance.PlaySound("click");
            StartRotToNormal();
        }
    }
    
    private void OnTierStageLoaded() {
    }
    
    private void OnTierStageLoading(float fPercent) {
    }
    
    // Rotations
    private void StartRotToNormal() {
        tierRotState = TierRotState.RotatingToNormal;
        
        anim.Play("tier_rot_to_infoes");
    }
    
    private void StartRotToInfoes() {
        tierRotState = TierRotState.RotatingToInfoes;
        
        anim.Play("tier_rot_to_infoes");
    }
    
    /// <summary>
    /// The info side hides the front layout and the main play button, and the normal side restores
    /// both.
    /// </summary>
    private void SwapCardForInfo(bool showInfo) {
        if (showInfo) {
            rootGo.SetActive(false);
            button.gameObject.SetActive(false);
        }
        else {
            rootGo.SetActive(true);
            button.gameObject.SetActive(true);
        }
    }    
    
    /// <summary>
    /// Called every frame from Update. When the first clip's normalized time reaches 1, the second
    /// clip starts and the content is swapped, so the visible side changes between the two halves.
    /// When the second clip reaches its end, the resting state is set, and a pending restore
    /// immediately starts the flip back.
    /// </summary>
    private void UpdateRotation() {
        if (tierRotState == TierRotState.RotatingToInfoes) {
            if (anim.IsPlaying("tier_rot_to_infoes")) {
                if (anim["tier_rot_to_infoes"].normalizedTime >= 1.0f) {
                    anim.Play("tier_rot_to_infoes2");
                    SwapCardForInfo(true);
                }
            }
            else if (anim.IsPlaying("tier_rot_to_infoes2")) {
                if (anim["tier_rot_to_infoes2"].normalizedTime >= 1.0f) {
                    tierRotState = TierRotState.Infoes;
                    
                    if (haveToRestoreRot) {
                        StartRotToNormal();
                    }
                }
            }
        }
        else if (tierRotState == TierRotState.RotatingToNormal) {
            if (anim.IsPlaying("tier_rot_to_infoes")) {
                if (anim["tier_rot_to_infoes"].normalizedTime >= 1.0f) {
                    anim.Play("tier_rot_to_infoes2");
                    SwapCardForInfo(false);
                }
            }
            else if (anim.IsPlaying("tier_rot_to_infoes2")) {
                if (anim["tier_rot_to_infoes2"].normalizedTime >= 1.0f) {
                    tierRotState = TierRotState.Normal;
                    haveToRestoreRot = false;
                }
            }
        }
    }
    
    /// <summary>
    /// Career cards look up the snapshot by the stage's image id, and other cards by the tier's
    /// background image. If a sprite is found, the snapshot and, for non-career cards, the logo are
    /// shown and the loading indicator is hidden. If not, toCheckPackage is set, career cards ask
    /// CareerSnapsHandler to load the stage package for this card, and the loading indicator shows
    /// unless imagesReady is already true.
    /// </summary>
    private void SetupTierImages() {
        UIData uiData = Manager<UIData>.Get();
        
        Sprite spriteSnap = IsForCareer ? 
                            uiData.GetTierSnapSprite(careerStageData.infoImageId) :
                            uiData.GetTierSnapSprite(internalData.backgroundImage);


        if (spriteSnap != null) {
            imagesReady = true;
			toCheckPackage = false;

            tierSnap.gameObject.SetActive(true);
            SetTierSnapSprite(spriteSnap);
            
            if (!IsForCareer) {
                Sprite tierLogoSprite = uiData.GetTierLogoSprite(internalData);
                if (tierLogoSprite != null) {
                    SetTierLogoSprite(tierLogoSprite);
                }
            }

            iconLoadingImages.SetActive(false);
            if (textLoading != null) textLoading.gameObject.SetActive(false);
        }else{
			toCheckPackage = true;

            if(IsForCareer) {
                Manager<CareerSnapsHandler>.Get().LoadSpecific(careerStageData.packageName, this);
            }

			iconLoadingImages.SetActive(!imagesReady);
			if (tierLogo != null) tierLogo.gameObject.SetActive(false);
			if (textLoading != null) {
				textLoading.gameObject.SetActive(!imagesReady);
				textLoading.text = LocalizationManager.Instance.GetLocaleString("menu_updating");
            }

			tierSnap.gameObject.SetActive(false);            
        }
        
    }

    private void SetupMinigameImages() {
    }
    private CanvasGroup myCanvasGroup;
    
    /// <summary>
    /// Non-career cards with data dim to 0.7 alpha, hide their images and spin the loading icon
    /// while the tier is not ready on the device. Once the tier is ready, the alpha goes back to 1.
    /// The activeSelf check makes SetupTierImages rerun only once, on the frame the spinner was
    /// still visible. The spin is 150 degrees per second; at 60 fps, with a deltaTime of about
    /// 0.0167, that is roughly 2.5 degrees per frame.
    /// </summary>
    void Update() {
        if (!IsForCareer && internalData != null) {
			if (!internalData.IsTierRedyOnDevice()) {
				
				if (myCanvasGroup != null) {
					myCanvasGroup.alpha = 0.7f;
				}
				
				tierSnap.gameObject.SetActive(false);
				if (tierLogo != null) tierLogo.gameObject.SetActive(false);
				
				iconLoadingImages.gameObject.SetActive(true);
				if (textLoading != null) {
					textLoading.gameObject.SetActive(true);
					textLoading.text = LocalizationManager.Instance.GetLocaleString("menu_updating");
				}
				
				iconLoadingImages.transform.Rotate(-Vector3.forward, TimeManager.Instance.MasterSource.DeltaTime * 150f, Space.Self);
			}
			else {
				
				if (myCanvasGroup != null) {
					myCanvasGroup.alpha = 1f;
				}
				
				if (iconLoadingImages.gameObject.activeSelf) {
					iconLoadingImages.gameObject.SetActive(false);
					if (textLoading != null) textLoading.gameObject.SetActive(false);
                    
					SetupTierImages();
				}
			}
        }

		// Career cards keep spinning the loading icon until SetupTierImages finds their snapshot
		// and clears toCheckPackage.
		if(IsForCareer && toCheckPackage) {
			iconLoadingImages.transform.Rotate(-Vector3.forward, TimeManager.Instance.MasterSource.DeltaTime * 150f, Space.Self);
		}
		
        // The flip state machine advances every frame, whatever happened to the loading state
        // above.
        UpdateRotation();
    }
}
