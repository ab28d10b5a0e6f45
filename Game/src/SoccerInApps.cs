/*
 * Handles in-app purchases for the game on top of Mit_InApps.InAppManager. It supplies the store,
 * purchase flow and validator, and loads the product catalogue once both the configuration data
 * and a server session are available. Load requests that arrive while a load is running are folded
 * into a single queued reload. Each purchase result passes through OnPurchaseResult, which fires
 * promotion events, grants the goods (locally for fake purchases, from the validation's
 * user_info_update list for real ones), then notifies the promotion system and shows feedback. A
 * pack with customization items whose asset bundles are not yet in memory is held back until a
 * nested listener reports a bundle loaded into RAM, and then FinalizePackPurchase runs again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SoccerInApps : Mit_InApps.InAppManager
{
	/// <summary>
	/// Typed view of the base class's shared instance; the cast assumes the registered manager is
	/// this subclass.
	/// </summary>
	public static SoccerInApps Instance 
	{
		get { return (SoccerInApps)instance; }
	}
	
	/// <summary>
	/// Prefix for full store product ids: the app's bundle identifier plus a dot. The rest of this
	/// class works with short ids such as "coins_pack_0" and strips the prefix through
	/// RemoveProductIdHeader.
	/// </summary>
	protected override string ProductIdHeader {
		get { return PluginsUtils.GetBundleIdentifier () + "."; }
	}

	/// <summary>
	/// Set by any validated successful purchase in OnPurchaseResult and by SetIsPurchaserFlag;
	/// nothing else here clears it.
	/// </summary>
	public bool UserIsPurchaser {
		get { return userIsPurchaser; }
	}

	public bool PurchaseIsInProgress {
		// Reads the flow component created in SetupPurchaseFlow, so it needs that setup to have
		// run first.
		get { return flow.PurchaseIsInProgress; }
	}
	
	/// <summary>
	/// Short-id prefixes. Cash and coins packs end in a numeric suffix from 0 to MAX_SHOP_INDEX.
	/// </summary>
	const string coins_header = "coins_pack_";
	const string cash_header = "cash_pack_";
	const string spin_header = "roulette_spin_";
	const string lucky_shot_header = "golden_shot_";
	const string promo_pack_header = "promo_pack_";

	const string endless_match = "endlessmatch";
	const string endless_match_nc = "endlessmatch_nc";

	/// <summary>
	/// Shop positions are mirrored against this value, so shop index 0 maps to suffix 5 and shop
	/// index 5 maps to suffix 0.
	/// </summary>
	const int MAX_SHOP_INDEX = 5;

	/// <summary>
	/// Keeps OnApplicationPause from starting a load before Awake has run base initialisation.
	/// </summary>
	private bool awakeWasCalled;
	
	/// <summary>
	/// Set when LoadStore is called during a running load. EvaluateEnqueuedLoadProductsCall
	/// consumes it after that load succeeds or fails, so any number of requests made during one
	/// load turn into a single reload.
	/// </summary>
	private bool enqueueNewLoadProductsCall;
	/// <summary>
	/// Once true, resuming the app no longer retries the catalogue load.
	/// </summary>
	private bool productsHaveBeenLoadedOnce;
	
	/// <summary>
	/// Both this flag and serverConnected must be true before the first catalogue load. The two
	/// callbacks set them independently, and whichever arrives second starts the load. Neither flag
	/// is reset in this class.
	/// </summary>
	private bool dataParsed;
	private bool serverConnected;
	
	private bool userIsPurchaser;

	/// <summary>
	/// Shows and hides every purchase-related popup in this class.
	/// </summary>
	private SoccerInApps_Utils.SoccerInAppsUiHelper uiHelper = new SoccerInApps_Utils.SoccerInAppsUiHelper();
	private Mit_InApps.PurchaseFlow.AbstractPurchaseFlow flow;
	/// <summary>
	/// The single pending deferred pack finalization, if any. Starting a new deferral replaces it,
	/// and FinalizePackPurchase clears it when it completes.
	/// </summary>
	private AssetBundleDownloadsManagerListener assetBundleDownloadsManagerListener;

	#region ListenersMgmt
	private List<SoccerInAppsPricesRefreshListener> activeListeners = new List<SoccerInAppsPricesRefreshListener>();
	/// <summary>
	/// Duplicates are ignored, so each listener receives one RefreshPrices call per catalogue load.
	/// </summary>
	public void AddListener(SoccerInAppsPricesRefreshListener listener)
	{
		if (!activeListeners.Contains(listener))
		{
			activeListeners.Add(listener);
		}
	}
	
	public void RemoveListener(SoccerInAppsPricesRefreshListener listener)
	{
		if (!activeListeners.Contains(listener))
		{
			return;
		}
		activeListeners.Remove(listener);
	}
	
	#endregion

	#region -------------- Setup methods --------------
	
	/// <summary>
	/// Runs after a successful load. It refreshes the shop first so listeners read updated data,
	/// then marks the catalogue loaded, then starts any reload queued during this load.
	/// </summary>
	protected override void OnProductsLoaded() {
		uiHelper.RefreshShop();
		
		RefreshPrices();

		productsHaveBeenLoadedOnce = true;
		EvaluateEnqueuedLoadProductsCall("OnProductsLoaded");
	}

	private void RefreshPrices() {
		// Iterates the live list. A listener that adds or removes listeners inside RefreshPrices
		// changes the list during the foreach, and List enumeration then throws
		// InvalidOperationException.
		foreach (SoccerInAppsPricesRefreshListener listenerElement in activeListeners)
		{
			listenerElement.RefreshPrices();
		}
	}
	
	/// <summary>
	/// A failed load also consumes the queued request, so a reload asked for during the failed
	/// attempt still happens.
	/// </summary>
	protected override void OnProductsLoadingError() {
		EvaluateEnqueuedLoadProductsCall("OnProductsLoadingError");
	}

	private void EvaluateEnqueuedLoadProductsCall(string debug_caller) {
		if (enqueueNewLoadProductsCall) {
			enqueueNewLoadProductsCall = false;
			LoadStore("EvaluateEnqueuedLoadProductsCall, "+debug_caller);
		}		
	}

	/// <summary>
	/// If the base class reports a load in progress, this only raises the queue flag. Otherwise it
	/// asks the base to load every product id from ConfigurationManager, with an empty second list.
	/// </summary>
	private void LoadStore(string debug_Caller) {
		if (LoadProductsCallIsInProgress) {
			enqueueNewLoadProductsCall = true;
		} else {
			LoadProducts(ConfigurationManager.Instance.GetAllInappProductIds(), new List<string>());
		}
	}

	/// <summary>
	/// The factory builds the store implementation on this GameObject.
	/// </summary>
	protected override Mit_InApps.Store.StoreImplementation SetupStore() {
		Mit_InApps.Store.Factories.Mit_StoreImplementationFactory factory = new Mit_InApps.Store.Factories.Mit_StoreImplementationFactory();
		return factory.CreateImplementation( this.gameObject );
	}

	
	/// IMPLEMENTATION
	protected override Mit_InApps.PurchaseFlow.AbstractPurchaseFlow SetupPurchaseFlow() {
		// The flow is added as a component on this GameObject. It is kept in a field so that
		// PurchaseIsInProgress can query it.
		flow = this.gameObject.AddComponent<Mit_InApps.PurchaseFlow.Implementations.MultiplayerFlow>();
		return flow;
	}
	
	protected override Mit_InApps.Validation.ValidatorImplementation SetupValidator() {
		Mit_InApps.Store.Factories.SoccerInAppsValidatiorFactory factory = new Mit_InApps.Store.Factories.SoccerInAppsValidatiorFactory();
		return factory.CreateValidator( this.gameObject );
	}

	/// <summary>
	/// Fixed catalogue of test products, each with a display price string, a USD currency code and
	/// a numeric price. Cash and coins cover suffixes 0 to 5, which matches MAX_SHOP_INDEX.
	/// </summary>
	protected override List<Mit_InApps.Utils.InAppProduct> GetTestProducts()
	{
		List<Mit_InApps.Utils.InAppProduct> products = new List<Mit_InApps.Utils.InAppProduct>();
		
		products.Add( CreateTestProduct(cash_header + 0, "1.99 M$" , "USD", 1.99) );
		products.Add( CreateTestProduct(cash_header + 1, "4.99 M$" , "USD", 4.99) );
		products.Add( CreateTestProduct(cash_header + 2, "9.99 M$" , "USD", 9.99) );
		products.Add( CreateTestProduct(cash_header + 3, "19.99 M$" , "USD", 19.99) );
		products.Add( CreateTestProduct(cash_header + 4, "49.99 M$" , "USD", 49.99) );
		products.Add( CreateTestProduct(cash_header + 5, "99.99 M$" , "USD", 99.99) );
		
		products.Add( CreateTestProduct(coins_header + 0, "1.99 M$" , "USD", 1.99) );
		products.Add( CreateTestProduct(coins_header + 1, "4.99 M$" , "USD", 4.99) );
		products.Add( CreateTestProduct(coins_header + 2, "9.99 M$" , "USD", 9.99) );
		products.Add( CreateTestProduct(coins_header + 3, "19.99 M$" , "USD", 19.99) );
		products.Add( CreateTestProduct(coins_header + 4, "49.99 M$" , "USD", 49.99) );
		products.Add( CreateTestProduct(coins_header + 5, "99.99 M$" , "USD", 99.99) );
		
		products.Add( CreateTestProduct(spin_header + 0, "1.99 M$" , "USD", 1.99) );
		products.Add( CreateTestProduct(lucky_shot_header + 0, "1.99 M$" , "USD", 1.99) );

		products.Add( CreateTestProduct(endless_match, "0.99 M$" , "USD", 1.99) );
		products.Add( CreateTestProduct(endless_match_nc, "2.99 M$" , "USD", 2.99) );
		
		products.Add( CreateTestProduct(promo_pack_header + 0, "4.99 M$" , "USD", 4.99) );
		products.Add( CreateTestProduct(promo_pack_header + 1, "2.99 M$" , "USD", 2.99) );
		products.Add( CreateTestProduct(promo_pack_header + 2, "9.99 M$" , "USD", 9.99) );
		products.Add( CreateTestProduct(promo_pack_header + 3, "4.99 M$" , "USD", 4.99) );
		products.Add( CreateTestProduct(promo_pack_header + 4, "4.99 M$" , "USD", 4.99) );
		products.Add( CreateTestProduct(promo_pack_header + 5, "1.99 M$" , "USD", 1.99) );
		products.Add( CreateTestProduct(promo_pack_header + 6, "6.66 M$" , "USD", 6.66) );	
        products.Add( CreateTestProduct(promo_pack_header + 7, "7.66 M$" , "USD", 6.66) );
        products.Add( CreateTestProduct(promo_pack_header + 8, "8.66 M$" , "USD", 6.66) );

        products.Add( CreateTestProduct("kit_barcelona_nc", "4.49 M$" , "USD", 4.49) );
		products.Add( CreateTestProduct("kit_schalke_nc", "4.49 M$" , "USD", 4.49) );
		products.Add( CreateTestProduct("kit_zenit_nc", "4.49 M$" , "USD", 4.49) );
		products.Add( CreateTestProduct("kit_borussia_nc", "4.49 M$" , "USD", 4.49) );
		products.Add( CreateTestProduct("kit_liverpoolfc_nc", "4.49 M$" , "USD", 4.49) );
		products.Add( CreateTestProduct("kit_realmadrid_nc", "4.49 M$" , "USD", 4.49) );
		products.Add( CreateTestProduct("kit_tottenham_nc", "4.49 M$" , "USD", 4.49) );

		products.Add( CreateTestProduct("kit_barcelona_2018", "4.49 M$" , "USD", 4.49) );
		products.Add( CreateTestProduct("kit_borussia_2018", "4.49 M$" , "USD", 4.49) );
		products.Add( CreateTestProduct("kit_liverpoolfc_2018", "4.49 M$" , "USD", 4.49) );
		products.Add( CreateTestProduct("kit_realmadrid_2018", "4.49 M$" , "USD", 4.49) );
		products.Add( CreateTestProduct("kit_tottenham_2018", "4.49 M$" , "USD", 4.49) );

		products.Add( CreateTestProduct("pom_pack_3", "1.99 M$" , "USD", 1.99) );
		products.Add( CreateTestProduct("pom_pack_4", "6.99 M$" , "USD", 6.99) );
		products.Add( CreateTestProduct("pom_pack_5", "19.99 M$" , "USD", 19.99) );
		products.Add( CreateTestProduct("pom_pack_6", "1.99 M$" , "USD", 1.99) );
		products.Add( CreateTestProduct("pom_pack_7", "6.99 M$" , "USD", 6.99) );
		products.Add( CreateTestProduct("pom_pack_8", "19.99 M$" , "USD", 19.99) );

		products.Add( CreateTestProduct("pom_pack_0_geo", "0.49 M$" , "USD", 0.49) );
		products.Add( CreateTestProduct("pom_pack_1_geo", "2.49 M$" , "USD", 2.49) );
		products.Add( CreateTestProduct("pom_pack_2_geo", "9.99 M$" , "USD", 9.99) );

        products.Add( CreateTestProduct("kit_barcelona_nc_sale", "2.29 M$" , "USD", 2.29) );
		products.Add( CreateTestProduct("kit_borussia_nc_sale", "2.29 M$" , "USD", 2.29) );
		products.Add( CreateTestProduct("kit_liverpoolfc_nc_sale", "2.29 M$" , "USD", 2.29) );
        products.Add( CreateTestProduct("kit_realmadrid_nc_sale", "2.29 M$" , "USD", 2.29) );

		return products;
	}

	#endregion

	#region ----LIFECYCLE

	/// <summary>
	/// Runs base initialisation first, then records that the component is awake for
	/// OnApplicationPause.
	/// </summary>
	void Awake() {
		base.Awake();
		awakeWasCalled = true;
	}

	/// <summary>
	/// Acts only on resume (paused false). If no load has ever succeeded, the configuration exists
	/// and the player is online, it tries again. For example, a first load that failed during an
	/// offline start is retried when the app returns from the background with a live connection.
	/// </summary>
	void OnApplicationPause(bool paused)
	{
		if (!paused && awakeWasCalled && !productsHaveBeenLoadedOnce && ConfigurationManager.Instance != null && IsConnectedToServer()) {
			LoadStore("OnApplicationPause");
		}
	}

	private bool IsConnectedToServer () {
		// Online means a live ServerConnection plus player data whose login is not in offline
		// mode.
		return ServerConnection.Instance != null && ServerConnection.Instance.IsConnected()
				&& PlayerData.Instance != null && !PlayerData.Instance.loginData.offlineMode;
	}
	#endregion


	//when the configuration data is parsed
	public void OnConfigDataParsed()
	{
		// Whichever of this and OnSessionStateReceived runs second triggers the first load; each
		// later call requests another load.
		dataParsed = true;
		
		//Check if we can interact with the store
		if (dataParsed && serverConnected)
		{
			LoadStore("OnConfigDataParsed");
		}
	}

	//when the server is connected
	public void OnSessionStateReceived()
	{
		serverConnected = true;
		
		//Check if we can interact with the store
		if (dataParsed && serverConnected)
		{
			LoadStore("OnSessionStateReceived");
		}
	}


	/// <summary>
	/// Maps a shop position to a short id by mirroring the index. For example, index 0 with isCash
	/// gives "cash_pack_5" and index 5 gives "cash_pack_0". An index of 6 would give
	/// "cash_pack_-1".
	/// </summary>
	public string GetShopProductId(int index, bool isCash)
	{
		string header = isCash?cash_header : coins_header;
		return header + (MAX_SHOP_INDEX - index).ToString();
	}
	
	/// <summary>
	/// Inverse of GetShopProductId, using the last underscore-separated token. For example,
	/// "coins_pack_2" gives 5 - 2 = 3. Int32.Parse throws FormatException when that token is not
	/// numeric, as with "endlessmatch_nc".
	/// </summary>
	public int GetShopProductIndex(string productId)
	{
		string[] headerSplit = productId.Split('_');
		return (MAX_SHOP_INDEX - System.Int32.Parse(headerSplit[headerSplit.Length - 1]));			
	}

	public string GetSpinProductId()
	{
		return spin_header + 0;
	}

	public string GetLuckyShotProductId()
	{
		return lucky_shot_header + 0;
	}
	
	public void SetIsPurchaserFlag(bool isPurchaser)
	{
		userIsPurchaser = isPurchaser;
	}

	public string GetCareerEndlessMatchesProductId () {
		return endless_match;
	}
	
	public string GetCareerEndlessMatchesUnlimitedProductId () {
		return endless_match_nc;
	}

	
	#region ---------- Purchasing Flow and Behaviour ----------
	/// <summary>
	/// Suspends the connection timeout while the store UI is open; OnPurchaseResult or
	/// OnNativeRestoreResult turns it back on. A purchase with an empty product id is treated as a
	/// restore and gets restore-specific feedback.
	/// </summary>
	protected override void OnPurchaseBegan(Mit_InApps.Utils.InAppPurchase purchase)
	{
		ServerConnection.Instance.DisableConnectionTimeout();
		
		if (String.IsNullOrEmpty(purchase.fullProductId))
		{
			uiHelper.ShowFeedback_ProcessingRestore();
		}
		else
		{
			uiHelper.ShowFeedback_Processing();
		}
	}

	/// <summary>
	/// The timeout and the processing popup are restored first. Promotion events depend only on the
	/// result code. Goods are granted only when validation succeeded and the result is a success.
	/// The promotion notification and the result feedback run for every outcome.
	/// </summary>
	protected override void OnPurchaseResult(Mit_InApps.Utils.InAppPurchase purchase)
	{
		ServerConnection.Instance.EnableConnectionTimeout();
		uiHelper.HideUiFeedback();
		
		TriggerPromoSystemGenericPurchaseEvents(purchase);

		if (purchase.validationIsSuccessful)
		{
			if (purchase.result == Mit_InApps.Utils.InAppPurchase.Result.SUCCESS_RECEIVED || purchase.result == Mit_InApps.Utils.InAppPurchase.Result.SUCCESS_ALREADY_RECEIVED)
			{
				userIsPurchaser = true;
				
				// A fake purchase is granted locally and stores its update list on the purchase. A
				// real purchase uses the update list that validation attached.
				if (purchase.IsFakePurchase()) {
					FinalizeSuccessfulFakePurchase(purchase);
				} else {
					FinalizeSuccessfulRealPurchase(purchase);
				}
			}
		}
		
		NotifyPurchaseResultToPromoSystem(purchase);
		ShowPurchaseResultUiFeedback(purchase);
	}

	/// <summary>
	/// Only validated purchases are tracked. Native restores still reach analytics, the newsfeed
	/// and tier promotions, but skip the SoccerAdjust and SoccerFacebook purchase calls, so they
	/// are not logged there as new purchases.
	/// </summary>
	protected override void TrackPurchase(Mit_InApps.Utils.InAppPurchase purchase) {
		if (purchase.validationIsSuccessful) {
			if(SoccerAnalyticsEvents.Instance != null) {
				SoccerAnalyticsEvents.Instance.OnInAppPurchase(purchase);
			}
			if (SoccerNewsfeed.Instance) {
				SoccerNewsfeed.Instance.SetPayingUser(true);
			}
			
			string headerLessProductId = Mit_InApps.InAppManager.RemoveProductIdHeader(purchase.fullProductId);
			// Price and currency are looked up by short id; the price is narrowed to float for
			// LogPurchase.
			double localPrice = GetLocalizedNumericPrice(headerLessProductId);
			string localCurrency = GetCurrencyCode(headerLessProductId);
			
			if (SoccerTierPromotions.Instance != null) {
				SoccerTierPromotions.Instance.OnInappPurchase(headerLessProductId);
			}
			
			if (!purchase.IsNativeRestore) {
				//adjust
				if (SoccerAdjust.Instance != null)
				{
					SoccerAdjust.Instance.ValidateAndTrackPurchase(purchase.fullProductId, purchase.payload, purchase.extraParameters);
				}
				
				//fb
				if(SoccerFacebook.Instance != null) {
					SoccerFacebook.Instance.LogPurchase((float) localPrice, localCurrency);
				}
			}
		}
	}

	/// <summary>
	/// Closes the restore round trip that OnPurchaseBegan opened by disabling the timeout.
	/// </summary>
	protected override void OnNativeRestoreResult(bool success)
	{
		ServerConnection.Instance.EnableConnectionTimeout();
		uiHelper.HideUiFeedback();
		
		if(success) {
			uiHelper.ShowUiFeedback_NativeRestoreSuccess();
		} else {
			uiHelper.ShowUiFeedback_Aborted();
		}
	}
	
	/// <summary>
	/// Fires generic promotion events for successful results, whether or not validation passed. The
	/// per-product event names come from putting the configured product's id in place of the "$".
	/// </summary>
	private void TriggerPromoSystemGenericPurchaseEvents(Mit_InApps.Utils.InAppPurchase purchase)
	{
		if (purchase == null) {
			return;
		}
		
		if ((purchase.result != Mit_InApps.Utils.InAppPurchase.Result.SUCCESS_RECEIVED && purchase.result != Mit_InApps.Utils.InAppPurchase.Result.SUCCESS_ALREADY_RECEIVED)) {
			return;
		}

		string headerLessProductId = Mit_InApps.InAppManager.RemoveProductIdHeader(purchase.fullProductId);
		SoccerPromotions soccerPromotions = SoccerPromotions.Instance;
		if (soccerPromotions != null) {
			// Store products fire paying-user and in-app events; soft-currency products fire
			// virtual-currency events. A product with no configuration entry fires nothing.
			ProductData product = ConfigurationManager.Instance.GetProductInfo(headerLessProductId);
			if (product != null && product.purchaseType == "inapp_purchase") {
				soccerPromotions.TriggerPromotionEvent("IS_PAYING_USER");
				soccerPromotions.TriggerPromotionEvent("IN_APP_PURCHASE");
				soccerPromotions.TriggerPromotionEvent( "IN_APP_PURCHASE_$".Replace("$", product.id) );
			} else if (product != null && product.purchaseType == "soft_purchase") {
				soccerPromotions.TriggerPromotionEvent("VIRTUAL_CURRENCY_PURCHASE");
				soccerPromotions.TriggerPromotionEvent( "VIRTUAL_CURRENCY_PURCHASE_$".Replace("$", product.id) );
			}
		}
	}
	
	/// <summary>
	/// Success results report the validation outcome. A user abort or a generic failure reports
	/// false. A timeout sends nothing, so the promotion keeps its state. Any other result is
	/// reported with success left at its initial true.
	/// </summary>
	private void NotifyPurchaseResultToPromoSystem(Mit_InApps.Utils.InAppPurchase purchase)
	{
		bool notifyResult = true;
		bool success = true;
		
		switch (purchase.result) {
		
		case Mit_InApps.Utils.InAppPurchase.Result.SUCCESS_RECEIVED:
		case Mit_InApps.Utils.InAppPurchase.Result.SUCCESS_ALREADY_RECEIVED:
			success = purchase.validationIsSuccessful;
			break;
		
		case Mit_InApps.Utils.InAppPurchase.Result.ABORT_USER:
		case Mit_InApps.Utils.InAppPurchase.Result.FAIL_GENERIC:
			success = false;
			break;
			
		case Mit_InApps.Utils.InAppPurchase.Result.ABORT_FAIL_TIMEOUT:
			notifyResult = false;
			break;
			
		default:
			notifyResult = true;
			break;
		}
		
		//notify promo feedback result to promoSystem only if the result belong to one of the previous types, else leave promo as it is actually
		if (notifyResult)
			SoccerPromotions.Instance.OnPurchaseFinished(Mit_InApps.InAppManager.RemoveProductIdHeader(purchase.fullProductId), success);
	}
	
	/// <summary>
	/// Grants a fake purchase without the store. Cash or coins status is true if either the id
	/// prefix or the server product configuration says so. The checks then run in order: spin,
	/// lucky shot, pack, currency, and anything else. The resulting update list is stored under
	/// "validation_product_updates", the key FinalizeSuccessfulRealPurchase reads.
	/// </summary>
	private void FinalizeSuccessfulFakePurchase(Mit_InApps.Utils.InAppPurchase purchase) {
		string headerlessProductId = Mit_InApps.InAppManager.RemoveProductIdHeader(purchase.fullProductId);
		
		//start by checking the definition which comes natively in our xml config file 
		//(this is our definition of truth, while the one in purchase, en productinfo might differ)
		bool isCashProduct = ProductIsCash(headerlessProductId);
		bool isCoinsProduct = ProductIsCoins(headerlessProductId);
		
		//integrate the check with the one on the inapp configuration file fetched from the server
		ProductData product = ConfigurationManager.Instance.GetProductInfo(headerlessProductId);
		List<soccer.user_info_update> productUpdates = new List<soccer.user_info_update>();
		if (product != null) {
			// |= keeps a prefix match. The configuration can only add the cash or coins status,
			// never remove it.
			isCashProduct |= product.purchaseType.Equals("inapp_purchase") && product.productType.Equals("type_cash");
			isCoinsProduct |= product.purchaseType.Equals("inapp_purchase") && product.productType.Equals("type_coins");
		} else {
			Log("Attention product NOT FOUND client side in the product list, now trying FAKE purchase anyway");
		}
		
		
		//FAKE PURCHASE
		if (ProductIsSpin(headerlessProductId)) {
			// Freezes the wheel buttons while the fake spin is granted, if the wheel panel is
			// visible.
			if (UIRoot.Instance != null && UIRoot.Instance.wheelPanel.activeSelf) {
				UIRoot.Instance.wheelPanel.GetComponent<UIWheelPanel>().FreezeButtons();
			}
			productUpdates = ConfigurationManager.Instance.BuyFakeInApp(headerlessProductId);
		} else if (ProductIsLuckyShot(headerlessProductId)) {
			productUpdates = ConfigurationManager.Instance.BuyFakeInApp(headerlessProductId);
		} else if (ProductIsPackPurchase(headerlessProductId)) {
			productUpdates = ConfigurationManager.Instance.BuyFakeInApp(headerlessProductId);
		} else if (isCoinsProduct || isCashProduct) {
			soccer.user_info_update.type_enum updateType;  
			ulong currWalletValue = 0;
			if (isCashProduct) {
				updateType = soccer.user_info_update.type_enum.HARD_CURRENCY; //MC
				currWalletValue = PlayerData.Instance.userData.hardCurrency.Value;
			} else {
				updateType = soccer.user_info_update.type_enum.SOFT_CURRENCY;  
				currWalletValue = PlayerData.Instance.userData.softCurrency.Value;
			}
			ProductData thisProduct = ConfigurationManager.Instance.GetProductInfo(headerlessProductId);
			if (thisProduct == null) {
				return;
			}
			// Example: hard currency of 100 and a product amount of 50 give delta 50 and final
			// 150, which UpdateUserWallet applies locally before the server is sent the amount.
			// This branch leaves productUpdates empty when it attaches it. A product with no
			// configuration entry returns early, granting nothing and attaching nothing.
			UpdateUserWallet(updateType, (int)thisProduct.amount, (int)((long)currWalletValue + thisProduct.amount));
			int userInfoUpdateAmount = ConfigurationManager.Instance.GetProductInfo(headerlessProductId).amount;
			ServerConnection.Instance.UpdateUserInfo( updateType, userInfoUpdateAmount );
		} else {
			productUpdates = ConfigurationManager.Instance.BuyFakeInApp(headerlessProductId);
		}
		
		purchase.extraParameters.AddParameter("validation_product_updates", productUpdates);
	}
	
	private void FinalizeSuccessfulRealPurchase(Mit_InApps.Utils.InAppPurchase purchase) {
		// A missing update list means nothing is granted. A pack is handed to FinalizePackPurchase
		// as a whole. For other products, each PRODUCT entry runs FinalizeProductUpdate on the
		// short id, and each other entry updates the wallet.
		List<soccer.user_info_update> productUpdates = purchase.extraParameters.TryGetParamterValue("validation_product_updates", null) as List<soccer.user_info_update>;
		if (productUpdates == null) {
			return;
		}

		string headerlessProductId = Mit_InApps.InAppManager.RemoveProductIdHeader(purchase.fullProductId);
		bool isPack = ProductIsPackPurchase(headerlessProductId);
		
		if (isPack) {
			FinalizePackPurchase( headerlessProductId, productUpdates, purchase.IsNativeRestore );
		} else {
			foreach (soccer.user_info_update elem in productUpdates)
			{
				if ( elem.type == soccer.user_info_update.type_enum.PRODUCT ) {
					FinalizeProductUpdate(headerlessProductId);
				} else {
					UpdateUserWallet (elem.type, elem.delta_amount, elem.final_amount);
				}
			}
		}
	}

	/// <summary>
	/// Entry point for fake pack purchases completed elsewhere. It is never treated as a restore,
	/// so it may wait for downloads.
	/// </summary>
	public void OnFakePackPurchaseCompleted( string productId, List<soccer.user_info_update> product_updates ) {
		FinalizePackPurchase( productId, product_updates, false );
	}

	/// <summary>
	/// Works in two phases. Outside restores, it first checks that every customization item's
	/// external resources are ready. If any are not, it waits for the bundles and returns; the
	/// listener callback later calls back in. Restores skip the check and grant straight away.
	/// </summary>
	private void FinalizePackPurchase( string productId, List<soccer.user_info_update> product_updates, bool isNativeRestore ) {
		if (!isNativeRestore) {
			// first: check if external resources are avaiable .. if not, loading (and eventual dl) of them into the ram

			bool customizationsExternalResourcesAreReady = true;
			// AD PASSARE SOLO I SINGOLI ITEM NON I PACK
			List<int> customizationItems = new List<int>();
			// Example: updates for customization items A (ready) and B (not ready) give
			// customizationItems [A, B] and a ready flag of false, so the pack is deferred.
			for (int i = 0; i < product_updates.Count; i++) {
				int product_id = product_updates[i].product_id;
				if ( Manager<CharacterCustomizationManager>.Get().IsCustomizationItem(product_id) ) {
					customizationItems.Add(product_id);
					customizationsExternalResourcesAreReady &= Manager<CharacterCustomizationManager>.Get().IsExternalCustomizationItemReady(product_id);
				}
			}

			if (!customizationsExternalResourcesAreReady) {
				// Detaches the previous listener, so an earlier pending pack no longer triggers a
				// finalize; only the latest pack is waited for.
				if (assetBundleDownloadsManagerListener != null) {
					assetBundleDownloadsManagerListener.OnFinalizePackPurchaseRequested -= assetBundleDownloadsManagerListener_OnFinalizePackPurchaseRequested;
					
					CustomizationDownloadsManager.Get().Unsubscribe( assetBundleDownloadsManagerListener );
					
					assetBundleDownloadsManagerListener = null;
				}
				
				uiHelper.ShowFeedback_Processing();
				
				assetBundleDownloadsManagerListener = new AssetBundleDownloadsManagerListener( productId, product_updates, isNativeRestore );
				assetBundleDownloadsManagerListener.OnFinalizePackPurchaseRequested += assetBundleDownloadsManagerListener_OnFinalizePackPurchaseRequested;
				CustomizationDownloadsManager.Get().Subscribe( assetBundleDownloadsManagerListener );
				// Listener updates stay immediate while waiting; this is switched back off once
				// finalization proceeds.
				CustomizationDownloadsManager.Get().SetUpdateListenersImmediately(true);				
				List<string> requestedAssetBundles = Manager<CharacterCustomizationManager>.Get().GetCustomizationItemsAssetBundlePacks(customizationItems);
				CustomizationDownloadsManager.Get().SetRequestsPriority(null, requestedAssetBundles, true);
				CustomizationDownloadsManager.Get().SetRequestsLoadInRam(requestedAssetBundles, true);
				return;
			}
		}
		
		CustomizationDownloadsManager.Get().SetUpdateListenersImmediately(false);
		
		bool applyChangesToUI = false;
		// When a PRODUCT entry has no configuration, its type is empty and the raw numeric id is
		// used, so only the PlayerData predicates can match it. Non-PRODUCT entries go to the
		// wallet.
		for (int i = 0; i < product_updates.Count; i++) {
			soccer.user_info_update product = product_updates[i];
			if (product.type == soccer.user_info_update.type_enum.PRODUCT) {
				int updateProductId = product.product_id;
				ProductData item = ConfigurationManager.Instance.GetProductInfo(updateProductId);
				
				int headerLessProductId = product.product_id;
				string type = string.Empty;
				if (item != null) {
					headerLessProductId = item.productId;
					type = item.productType;
				}
				
				// StartsWith also matches product types that carry a suffix after these names.
				if (type.StartsWith("type_coins")) {
					UpdateUserWallet(soccer.user_info_update.type_enum.SOFT_CURRENCY, product.delta_amount, product.final_amount);
				} else if (type.StartsWith("type_cash")) {
					UpdateUserWallet(soccer.user_info_update.type_enum.HARD_CURRENCY, product.delta_amount, product.final_amount);
				} else if (type.StartsWith("type_daily_spin")) {
					PlayerData.Instance.UpdateDailySpinOwned(product.delta_amount);
				} else if (type.StartsWith("type_golden_shot")) {
					PlayerData.Instance.UpdateLuckyShotOwned(product.delta_amount);
				} else if (type.StartsWith("type_bag")) {
					PlayerData.Instance.UpdateBagsOwned(headerLessProductId, product.delta_amount);
				} else if (PlayerData.ProductIsPomItem(headerLessProductId)) {
					PlayerData.Instance.UpdateProduct(headerLessProductId.ToString(), product.type, product.final_amount);
				} else if (PlayerData.ProductIsPromotion(headerLessProductId)) {
					PlayerData.Instance.UpdateProduct(headerLessProductId.ToString(), product.type, product.final_amount);
				} else if (PlayerData.ProductIsSpecialEventItem(headerLessProductId)) {
					PlayerData.Instance.UpdateProduct(headerLessProductId.ToString(), product.type, product.final_amount);
				}
			} else {
				UpdateUserWallet (product.type, product.delta_amount, product.final_amount);
			}
			
			
			// Independent of the type branch above. A customization item is also recorded with
			// final_amount and, outside restores, equipped with argument 3 when
			// availableForCharacters is exactly Goalkeeper, otherwise with argument 2.
			CustomizationItemData customization = Manager<CharacterCustomizationManager>.Get().GetCustomizationItem(product_updates[i].product_id);
			if (customization != null) {
				PlayerData.Instance.UpdateProduct(product_updates[i].product_id.ToString(), product_updates[i].type, product_updates[i].final_amount);
				if (!isNativeRestore) {
					if (customization.availableForCharacters == CharacterFilterFlag.Goalkeeper) {
						Manager<soccer.PlayerCustomizationDataManager>.Get().Equip(3, product_updates[i].product_id);
					} else {
						Manager<soccer.PlayerCustomizationDataManager>.Get().Equip(2, product_updates[i].product_id);
					}
					applyChangesToUI = true;
				}				
			}
			
			// Skill and ball quantities are recorded with delta_amount, unlike the final_amount
			// used for customizations.
			if (PlayerData.ProductIsSkillQuantity(product_updates[i].product_id)) {
				PlayerData.Instance.UpdateProduct(product_updates[i].product_id.ToString(), product_updates[i].type, product_updates[i].delta_amount);
			}
			
			if (PlayerData.ProductIsBallQuantity(product_updates[i].product_id)) {
				PlayerData.Instance.UpdateProduct(product_updates[i].product_id.ToString(), product_updates[i].type, product_updates[i].delta_amount);
				
				BallObj referredBall = Manager<BallsManager>.Get().GetBallByQuantityId(product_updates[i].product_id);
				if (!isNativeRestore) {				
					Manager<BallsManager>.Get().onEquipBall(referredBall);
					applyChangesToUI = true;
				}
			}
		}
		
		// Equipped changes are sent to the server once, after the loop, and only if something was
		// equipped.
		if (applyChangesToUI) {
			Manager<soccer.PlayerCustomizationDataHolder>.Get().SendPlayerDataToServer();
		}

		// Cleans up the listener whether or not this call came from a deferral. This stops further
		// RAM-load callbacks from finalizing the same pack again.
		if (assetBundleDownloadsManagerListener != null) {
			assetBundleDownloadsManagerListener.OnFinalizePackPurchaseRequested -= assetBundleDownloadsManagerListener_OnFinalizePackPurchaseRequested;
			
			CustomizationDownloadsManager.Get().Unsubscribe( assetBundleDownloadsManagerListener );
			
			assetBundleDownloadsManagerListener = null;
		}

		//
		// GUI FEEDBACK
		//

		UIPromoPanelInterface activePromoPanelToHide = PromoManager.Instance.GetActivePromoPanel();
		// Closes any open promotion panel before the acquisition feedback appears.
		if (activePromoPanelToHide != null) {
			activePromoPanelToHide.OnHide();
		}
		
		// Restores show no popup. A pack whose main product is a pom item gets the summarized
		// popup instead of the full pack view.
		if (!isNativeRestore) {
			if (!MainItemIsPomPurchase(productId)) {
				UIRoot.Instance.ShowAcquisitionPackFeedback( productId, product_updates );
			} else {
				ShowPomPurchaseFeedbackPopup( productId, product_updates );
			}
		}
		// end of ui feedback

		//persistente scrittura su dd delle promo shop acquistate
		GameManager.Instance.SavePromoPurchased(productId);
		//per attivazione di una promo (che applica un bonus nelle vittorie) dopo l'acquisto
		GameManager.Instance.CheckPromoActivation();
		
		FooterManager.Instance.RequestUpdate();
	}
	
	/// <summary>
	/// An unknown product counts as not pom, so it falls back to the standard pack feedback.
	/// </summary>
	private bool MainItemIsPomPurchase(string productId) {
		ProductData productInfo = ConfigurationManager.Instance.GetProductInfo(productId);
		if (productInfo == null) {
			return false;
		}

		return PlayerData.ProductIsPomItem(productInfo.productId);
	}

	/// <summary>
	/// Skips the pom items themselves, and special-event items when no event is active. For
	/// example, [pom item, HARD_CURRENCY delta 200] gives a simple popup for 200 cash. Updates with
	/// both cash and coins, or with any other type, show the full pack view. givenAmount keeps the
	/// last currency delta seen.
	/// </summary>
	private void ShowPomPurchaseFeedbackPopup (string productId, List<soccer.user_info_update> product_updates) {
		bool isOnlyConsumables = true;
		
		bool containsCashAmount = false;
		bool containsCoinsAmount = false;
		int givenAmount = 0;
		
		foreach (soccer.user_info_update product_update in product_updates)
		{
			if (product_update.type == soccer.user_info_update.type_enum.PRODUCT && PlayerData.ProductIsPomItem(product_update.product_id) ) {
				continue;
			}
			
			if (PlayerData.ProductIsSpecialEventItem(product_update.product_id) && !Manager<SpecialEventsManager>.Get().HasActiveEvent()) {
				continue;
			}
			
			if (product_update.type == soccer.user_info_update.type_enum.HARD_CURRENCY)
			{
				containsCashAmount = true;
				givenAmount = product_update.delta_amount;
			} else if (product_update.type == soccer.user_info_update.type_enum.SOFT_CURRENCY) {
				containsCoinsAmount = true;
				givenAmount = product_update.delta_amount;
			} else {
				isOnlyConsumables = false;
			}
		}
		
		bool isMixedCoinsAndCash = containsCashAmount && containsCoinsAmount;
		
		if (isOnlyConsumables && !isMixedCoinsAndCash) {
			UIRoot.Instance.ShowAcquisitionFeedback(LocalizationManager.Instance.GetLocaleString("purchase_completed_title"), LocalizationManager.Instance.GetLocaleString("purchase_completed_descr"), givenAmount, containsCashAmount, 2, false, false);
		} else {
			UIRoot.Instance.ShowAcquisitionPackFeedback( productId, product_updates );
		}
	}

	
	
	/// <summary>
	/// Reads the stored listener field rather than the sender. FinalizePackPurchase checks
	/// readiness again, so if bundles are still missing it creates a new listener and waits once
	/// more.
	/// </summary>
	private void assetBundleDownloadsManagerListener_OnFinalizePackPurchaseRequested(object sender, System.EventArgs e) {
		uiHelper.HideUiFeedback();

		AssetBundleDownloadsManagerListener notifierListener = assetBundleDownloadsManagerListener;
		FinalizePackPurchase(notifierListener.productId, notifierListener.product_updates, notifierListener.isNativeRestore);
	}
	
	/// <summary>
	/// Handles non-pack PRODUCT entries by short id. A spin adds the configured amount, refreshes
	/// the UI and, if the wheel panel is visible, starts the wheel and sends a spin request to the
	/// server.
	/// </summary>
	private void FinalizeProductUpdate(string headerLessProductId) {
		if (ProductIsSpin(headerLessProductId)) {
			ProductData product = ConfigurationManager.Instance.GetProductInfo(headerLessProductId);
			PlayerData.Instance.UpdateDailySpinOwned(product.amount);
			
			if (UIManager.Instance != null) {
				UIManager.Instance.BroadcastMessage("UpdateInterface", SendMessageOptions.DontRequireReceiver);
			}
			
			if (UIRoot.Instance != null && UIRoot.Instance.wheelPanel.activeSelf) {
				UIRoot.Instance.wheelPanel.GetComponent<UIWheelPanel>().StartWheel();
				ServerConnection.Instance.SpinRequest();
			}
		} else if (ProductIsLuckyShot(headerLessProductId)) {
			ProductData product = ConfigurationManager.Instance.GetProductInfo(headerLessProductId);
			PlayerData.Instance.UpdateLuckyShotOwned(product.amount);
			
			if (UIManager.Instance != null) {
				UIManager.Instance.BroadcastMessage("UpdateInterface", SendMessageOptions.DontRequireReceiver);
			}
			
			Manager<LuckyShotManager>.Get().OnLuckyShotPurchaseSuccessful();
		} else if (ProductIsCareerEndlessMatches(headerLessProductId)) {
			// The endless-match product only sends a server request; no local state changes here.
			ServerConnection.Instance.SendCareerInfiniteMatchesRequest();
			
		} else if (ProductIsCareerEndlessMatchesUnlimited(headerLessProductId)) {
			ProductData product = ConfigurationManager.Instance.GetProductInfo(headerLessProductId);
			PlayerData.Instance.UpdateProduct(headerLessProductId, soccer.user_info_update.type_enum.PRODUCT, product.amount);
			if (UIRoot.Instance.careerRefillPanel.activeSelf) {
				UIRoot.Instance.careerRefillPanel.GetComponent<UICareerRefillPanel>().OnInfiniteMatchesProductPurchased();
			}
		}
	}

	/// <summary>
	/// Restores get no per-item feedback. A non-numeric suffix makes GetShopIndex return 5.
	/// </summary>
	private void ShowPurchaseResultUiFeedback(Mit_InApps.Utils.InAppPurchase purchase)
	{
		if (purchase.IsNativeRestore)
			return;

		string headerLessProductId = Mit_InApps.InAppManager.RemoveProductIdHeader( purchase.fullProductId );
		bool isCash = ProductIsCash( headerLessProductId );
		bool isCoins = ProductIsCoins( headerLessProductId );
		
		int shopIndex = GetShopIndex( headerLessProductId, isCash );

		switch (purchase.result) {
		
		case Mit_InApps.Utils.InAppPurchase.Result.SUCCESS_RECEIVED:
			if (!purchase.validationIsSuccessful) {
				uiHelper.ShowUiFeedback_ServerError();
			} else if (isCash || isCoins) {
				uiHelper.ShowUiFeedback_Success(headerLessProductId, isCash, shopIndex);
			} else if (!ProductIsPackPurchase(headerLessProductId)) {
				uiHelper.ShowCustomUiFeedback_Success(headerLessProductId, purchase);
			}
			break;
		// An already-received purchase shows success only for a validated cash or coins product;
		// otherwise it shows nothing.
		case Mit_InApps.Utils.InAppPurchase.Result.SUCCESS_ALREADY_RECEIVED:				
			if (isCash || isCoins)
			{
				if (purchase.validationIsSuccessful) {
					uiHelper.ShowUiFeedback_Success(headerLessProductId, isCash, shopIndex);
				}
			}
			break;
		case Mit_InApps.Utils.InAppPurchase.Result.ABORT_USER:
			uiHelper.ShowUiFeedback_Aborted();
			break;

		case Mit_InApps.Utils.InAppPurchase.Result.FAIL_GENERIC:
			uiHelper.ShowUiFeedback_Failed();
			break;
			
		case Mit_InApps.Utils.InAppPurchase.Result.ABORT_FAIL_TIMEOUT:
			uiHelper.ShowUiFeedback_TimeOut();
			break;
			
		default:
			uiHelper.ShowUiFeedback_Failed();
			break;
		}
	}
	
	/// <summary>
	/// Sets both the current and previous balances to the server's final amount. The delta is used
	/// only to log a mismatch. Example: local 100, delta 50, final 160 gives a wallet of 160 and a
	/// log line expecting 150. Types other than the two currencies are ignored.
	/// </summary>
	private void UpdateUserWallet(soccer.user_info_update.type_enum updateType, int deltaAmount, int finalAmount)
	{        
		ulong expectedAmount = 0;
		
		switch (updateType)
		{
			
		case soccer.user_info_update.type_enum.HARD_CURRENCY:  
			expectedAmount = PlayerData.Instance.userData.hardCurrency.Value + (ulong)deltaAmount;
			PlayerData.Instance.userData.hardCurrency = 
			PlayerData.Instance.userData.prevHardCurrency = (ulong)finalAmount;//use reconciled amount but temporarly, when the result of the remote query is successful, the correct value comes back from the server
			break;
			
		case soccer.user_info_update.type_enum.SOFT_CURRENCY:
			expectedAmount = PlayerData.Instance.userData.softCurrency.Value + (ulong)deltaAmount;
			PlayerData.Instance.userData.softCurrency = 
			PlayerData.Instance.userData.prevSoftCurrency = (ulong)finalAmount;//use reconciled amount but temporarly, when the result of the remote query is successful, the correct value comes back from the server
			break;
			
		default:
			return;
		}
		
		if ((long)expectedAmount != finalAmount)
		{
			string logString = updateType == soccer.user_info_update.type_enum.HARD_CURRENCY ? "CASH" : "COINS";
			Log("UpdateUserWallet, " + logString + " expected amount " + expectedAmount + " differs from final amount " + finalAmount);
		}
	}
	
	/// <summary>
	/// Does nothing in development builds, for non-pack products, and for balls the player does not
	/// own. Otherwise it equips the pack's ball through GameManager.
	/// </summary>
	private void EquipBallInPack( Mit_InApps.Utils.InAppPurchase purchase ) {
		if( PluginsUtils.IsDevelopmentBuild() )
			return;
		
		string originalProductId = Mit_InApps.InAppManager.RemoveProductIdHeader( purchase.fullProductId );
		
		bool isPackPurchase = ConfigurationManager.Instance.IsPackPurchase( originalProductId );
		
		if( !isPackPurchase )
			return;
		
		ProductData product = ConfigurationManager.Instance.GetProductInfo( originalProductId );
		
		if( product.productType.Equals("type_ball"))
		{
			BallJsonData ballData = Manager<BallsManager>.Get().GetUsableBallJsonData( product.productId );
			
			//if the player hasn't unlocked the ball, do nothing
			if(  PlayerData.Instance.GetProductInfo( ballData.id ) == null )
				return;
			
			GameManager.Instance.OnEquipBall( ballData );
		}
	}
	
	
	/// <summary>
	/// True for the "cash_pack_" prefix, or for an in-app product configured as type_cash whose id
	/// contains "cash".
	/// </summary>
	private bool ProductIsCash(string productId)
	{
		return productId.StartsWith( cash_header ) || ProductIsSpecialCash (productId);
	}
	
	private bool ProductIsSpecialCash(string productId) {
		ProductData thisProduct = ConfigurationManager.Instance.GetProductInfo(productId);
		if (thisProduct == null) {
			return false;
		}
		return thisProduct.purchaseType.Equals("inapp_purchase") && thisProduct.productType.Equals("type_cash") && productId.Contains("cash");
	}
	
	/// <summary>
	/// Same rule as ProductIsCash, using the coins prefix, the type_coins configuration and "coins"
	/// in the id.
	/// </summary>
	private bool ProductIsCoins(string productId)
	{
		return productId.StartsWith( coins_header ) || ProductIsSpecialCoins(productId);
	}
	
	private bool ProductIsSpecialCoins(string productId) {
		ProductData thisProduct = ConfigurationManager.Instance.GetProductInfo(productId);
		if (thisProduct == null) {
			return false;
		}
		return thisProduct.purchaseType.Equals("inapp_purchase") && thisProduct.productType.Equals("type_coins") && productId.Contains("coins");
	}
	
	private bool ProductIsSpin(string productId)
	{
		return productId.StartsWith( spin_header );
	}
	
	private bool ProductIsLuckyShot(string productId)
	{
		return productId.StartsWith( lucky_shot_header );
	}
	
	private bool ProductIsPackPurchase( string productId )
	{
		return ConfigurationManager.Instance.IsPackPurchase( productId );
	}
	
	private bool ProductIsCareerEndlessMatches(string productId)
	{
		return productId.Equals( endless_match );
	}
	
	private bool ProductIsCareerEndlessMatchesUnlimited(string productId)
	{
		return productId.Equals( endless_match_nc );
	}
	
	/// <summary>
	/// Unlike GetShopProductIndex, a non-numeric or missing suffix leaves index at 0 instead of
	/// throwing. For example, "endlessmatch_nc" returns 5 and "cash_pack_2" returns 3.
	/// </summary>
	private int GetShopIndex( string headerlessProductId, bool isCash ) {
		int index = 0;
		string[] headerTokenSplit = headerlessProductId.Split('_');
		if (headerTokenSplit != null && headerTokenSplit.Length > 0) {
			string indexString = headerTokenSplit[headerTokenSplit.Length - 1];
			int.TryParse(indexString, out index);
		}
		return MAX_SHOP_INDEX - index;
	}
	
	#endregion
	
	/// <summary>
	/// Calls to Log are compiled only when UNITY_EDITOR or MIT_DEBUG is defined; otherwise the call
	/// and its string building are removed.
	/// </summary>
	[System.Diagnostics.Conditional ("UNITY_EDITOR")]
	[System.Diagnostics.Conditional ("MIT_DEBUG")]
	private static void Log(string logStr) {
	}
	
	#region AssetBundlesDownloadManager utils
	
	/// <summary>
	/// Holds the data of one deferred pack. It raises OnFinalizePackPurchaseRequested whenever a
	/// package finishes loading into RAM; its other download callbacks do nothing.
	/// </summary>
	private class AssetBundleDownloadsManagerListener : AssetBundleDownloadsManager.IListener {
	
		public string productId;
		public List<soccer.user_info_update> product_updates; 
		public bool isNativeRestore;
		public AssetBundleDownloadsManagerListener(string productId, List<soccer.user_info_update> product_updates, bool isNativeRestore) {
			this.productId = productId;
			this.product_updates = product_updates;
			this.isNativeRestore = isNativeRestore;
		}
		
		public event EventHandler OnFinalizePackPurchaseRequested;
		
		public int GetPriority () {
			return 100;
		}
		public void OnRequestReceived () {
		}
		public void OnPackageDownloadStarted (string packageName) {
		}
		public void OnPackageDownloadEnded (string packageName, string error) {
		}
		public void OnPackageLoadFromCacheStarted (string packageName) {
		}
		public void OnPackageLoadFromCacheEnded (string packageName) {
		}
		public void OnPackageLoadInRAMStarted (string packageName) {
		}
		/// <summary>
		/// Fires once per package. The first finalization unsubscribes the handler, so later
		/// packages of the same request do not finalize the pack again.
		/// </summary>
		public void OnPackageLoadInRAMEnded (string packageName) {
			if (OnFinalizePackPurchaseRequested != null) {
				OnFinalizePackPurchaseRequested(this, null);
			}
		}
		public void OnPackageUnloadFromRAM (string packageName) {
		}
		public void OnCurrentRequestsCompleted (bool newContentDownloaded) {
		}
		public void OnUpdateContentAllowed () {
		}
	}
#endregion
}
