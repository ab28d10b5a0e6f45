/*
 * Connects stored player customization data to the live CharacterCustomizationHandler of each
 * configured slot. Awake subscribes to each handler's initialization event and to the data
 * holder's server and local-data events. Those events push equipped items, fallbacks and writings
 * into the handlers through ApplyData, and a handler that initializes later receives its own
 * slot's data at that point. Equip, Unequip, Write and the temp-state methods change one handler
 * and write its resulting state back into the data holder. ApplyData and the bundle methods also
 * rank or release asset bundles in CustomizationDownloadsManager according to what is equipped or
 * owned.
 */
using System;
using System.Collections.Generic;
using DALTETEC.Core;

namespace soccer
{
	public class PlayerCustomizationDataManager : Manager<PlayerCustomizationDataManager>
	{
		/// <summary>
		/// Serialized slot list. Every lookup by slot id scans it in order and uses the first entry
		/// with that id.
		/// </summary>
		public List<CustomizationHandlerSlot> AllCustomizationHandlerSlots;
		
		public PlayerCustomizationDataManager()
		{
		}
		

		/// <summary>
		/// Handler events are hooked before the first ApplyData call. If data or the bundle cache
		/// is not ready yet, ApplyData returns early, and later holder events or handler
		/// initialization deliver the data instead. Each slot needs a non-null handler, because the
		/// subscription dereferences it.
		/// </summary>
		public void Awake()
		{
			base.Awake();

			for(int i = 0; i < AllCustomizationHandlerSlots.Count; i++)
			{
				AllCustomizationHandlerSlots[i].customizationHandler.OnInitializationFinished += CustomizationHandler_OnInitializationFinished;
			}

			ApplyData();
			Manager<PlayerCustomizationDataHolder>.Get().OnNewPlayerDataReceivedFromServer += PlayerCustomizationDataManager_OnNewDataReceivedFromServer;
			Manager<PlayerCustomizationDataHolder>.Get().OnNewPlayerDataRedFromPP += PlayerCustomizationDataManager_OnNewPlayerDataRedFromPP;
		}

        /// <summary>
        /// This is the local-data path, so ApplyData is forced past its readiness checks.
        /// </summary>
        void PlayerCustomizationDataManager_OnNewPlayerDataRedFromPP(object sender, EventArgs e)
        {
			ApplyData(true);
        }
		
        void PlayerCustomizationDataManager_OnNewDataReceivedFromServer(object sender, EventArgs e)
        {
            ApplyData();
        }
		
        /// <summary>
        /// The sender is matched by reference against each slot's handler. The matching slot is
        /// marked initialized with temp fallbacks enabled, whether or not data is ready. When data
        /// is ready, it then receives its fallbacks, equipped items and filtered writings,
        /// following the same steps as one iteration of ApplyData.
        /// </summary>
        void CustomizationHandler_OnInitializationFinished(object sender, EventArgs e)
        {
			for(int i = 0; i < AllCustomizationHandlerSlots.Count; i++)
			{
				if(AllCustomizationHandlerSlots[i].customizationHandler == (sender as CharacterCustomizationHandler))
				{
					AllCustomizationHandlerSlots[i].customizationHandler.EnableTempFallbacks = true;
					AllCustomizationHandlerSlots[i].handlerInitialized = true;
					
					// Unlike ApplyData, there is no timeout allowance here, so the bundle cache
					// itself must be ready.
					if(Manager<PlayerCustomizationDataHolder>.Get().PlayerDataReady() && CustomizationDownloadsManager.Get().BundleCacheReady())
					{
						//fallbacks
						List<DALTETEC.Core.Tuple<int,int>> fallbacks = Manager<PlayerCustomizationDataHolder>.Get().GetDataFallbacks(AllCustomizationHandlerSlots[i].slotId);
						
						if(fallbacks != null)
						{							
							AllCustomizationHandlerSlots[i].customizationHandler.SetTempFallbackDictionary(fallbacks);
						}
						
						//equipped items
						List<int> EquippedItems = Manager<PlayerCustomizationDataHolder>.Get().GetDataList(AllCustomizationHandlerSlots[i].slotId);
						List<string> writingList = Manager<PlayerCustomizationDataHolder>.Get().GetWritingList(AllCustomizationHandlerSlots[i].slotId);
						
						// Writings are filtered in place before use. When both lists exist, a
						// single combined call applies them; otherwise only the list that exists
						// is applied.
						if(EquippedItems != null)
						{
							if(writingList != null)
							{
                                Manager<CharacterCustomizationManager>.Get().FilterStringsForWriting(ref writingList);
								AllCustomizationHandlerSlots[i].customizationHandler.SetEquippedItemsAndWriteInstances(EquippedItems, writingList);
							}else
							{
								AllCustomizationHandlerSlots[i].customizationHandler.SetEquippedItems(EquippedItems);
							}
						}else if(writingList != null)
						{
                            Manager<CharacterCustomizationManager>.Get().FilterStringsForWriting(ref writingList);
							AllCustomizationHandlerSlots[i].customizationHandler.SetWriteInstances(writingList);
						}
					}
				}
			}
        }
		
		/// <summary>
		/// Unless forced, this runs only when player data is ready and the bundle cache is either
		/// ready or has timed out. Example: data ready, cache not ready and HasTimeouted true, so
		/// it proceeds; with HasTimeouted false, it returns.
		/// </summary>
		public void ApplyData(bool forceWithNoNetwork = false)
		{
			if(!forceWithNoNetwork)
			{
				if(!Manager<PlayerCustomizationDataHolder>.Get().PlayerDataReady() || (!CustomizationDownloadsManager.Get().BundleCacheReady() && !CustomizationDownloadsManager.Get().HasTimeouted()))
				{
					return;
				}
			}
			
			//balls
			List<int> equippedBall = Manager<PlayerCustomizationDataHolder>.Get().GetDataList(PlayerCustomizationData.DataSlot.BALL);
			
			// Only the first entry of the ball slot's list is used.
			if(equippedBall != null && equippedBall.Count > 0)
			{
				Manager<BallsCustomizationDataManager>.Get().EquipPlayerBall(equippedBall[0]);
				Manager<BallsManager>.Get().onEquipBall(equippedBall[0]);
			}
			
			//customization
			List<int> allEquippedItems = new List<int>();
			
			for(int i = 0; i < AllCustomizationHandlerSlots.Count; i++)
			{
				//equipped items
				List<int> EquippedItems = Manager<PlayerCustomizationDataHolder>.Get().GetDataList(AllCustomizationHandlerSlots[i].slotId);
				// Items are gathered from every slot, initialized or not, for the bundle ranking
				// at the end. AddRange needs a non-null list here.
				allEquippedItems.AddRange(EquippedItems);
				
				//fallbacks
				List<DALTETEC.Core.Tuple<int,int>> fallbacks = Manager<PlayerCustomizationDataHolder>.Get().GetDataFallbacks(AllCustomizationHandlerSlots[i].slotId);
				List<string> writingList = Manager<PlayerCustomizationDataHolder>.Get().GetWritingList(AllCustomizationHandlerSlots[i].slotId);
				
				// Fallbacks go to every handler, initialized or not. Items and writings below
				// reach only initialized handlers; uninitialized slots get theirs in
				// CustomizationHandler_OnInitializationFinished.
				if(fallbacks != null)
				{							
					AllCustomizationHandlerSlots[i].customizationHandler.SetTempFallbackDictionary(fallbacks);
				}
				
				//if the slot was already initializated
				if(EquippedItems != null && AllCustomizationHandlerSlots[i].handlerInitialized)
				{
					if(writingList != null)
					{
                        Manager<CharacterCustomizationManager>.Get().FilterStringsForWriting(ref writingList);
						AllCustomizationHandlerSlots[i].customizationHandler.SetEquippedItemsAndWriteInstances(EquippedItems, writingList);
					}else
					{
						AllCustomizationHandlerSlots[i].customizationHandler.SetEquippedItems(EquippedItems);
					}
				}else if(writingList != null  && AllCustomizationHandlerSlots[i].handlerInitialized)
				{
                    Manager<CharacterCustomizationManager>.Get().FilterStringsForWriting(ref writingList);
					AllCustomizationHandlerSlots[i].customizationHandler.SetWriteInstances(writingList);
				}
			}
			
			// -1 is passed when the ball slot is missing or empty.
			SetAssetBundlesPriorities(allEquippedItems, (equippedBall != null && equippedBall.Count > 0) ? equippedBall[0] : -1);
		}

		/// <summary>
		/// A package holding any equipped item, or the equipped ball, becomes high priority. A
		/// package holding only owned items, or balls with Quantity above zero, becomes low
		/// priority. Empty names and "none" are skipped, and no package ends up in both lists.
		/// Example: package A holds equipped item 5 and owned item 6, and package B holds only
		/// owned item 7, giving high [A] and low [B]. High-priority packages are also flagged to
		/// load into RAM.
		/// </summary>
		private void SetAssetBundlesPriorities(List<int> allEquippedItems, int equippedBall)
		{
			//priorities
			List<int> customizationItemIds = Manager<CharacterCustomizationManager>.Get().GetCustomizationItemIds();
			List<string> highPriorityAssetBundles = new List<string>();
			List<string> lowPriorityAssetBundles = new List<string>();
			
			for(int i = 0; i < customizationItemIds.Count; i++)
			{
				CustomizationItemData customizationItem = Manager<CharacterCustomizationManager>.Get().GetCustomizationItem(customizationItemIds[i]);
				
				if(!string.IsNullOrEmpty(customizationItem.package) && !customizationItem.package.Equals("none"))
				{
					if(allEquippedItems.Contains(customizationItem.id ))
					{
						if(!highPriorityAssetBundles.Contains(customizationItem.package))
						{
							highPriorityAssetBundles.Add(customizationItem.package);
							
							// A package first seen with an owned item is moved from low to high
							// when an equipped item in it turns up later.
							if(lowPriorityAssetBundles.Contains(customizationItem.package))
							{
								lowPriorityAssetBundles.Remove(customizationItem.package);
							}
						}
					}else if(PlayerData.Instance.OwnProduct(customizationItem.id))
					{
						if(!highPriorityAssetBundles.Contains(customizationItem.package) && !lowPriorityAssetBundles.Contains(customizationItem.package))
						{
							lowPriorityAssetBundles.Add(customizationItem.package);
						}
					}
				}
			}
			
			List<int> ballIds = Manager<BallsManager>.Get().GetBallIds();
			
			for(int i = 0; i < ballIds.Count; i++)
			{
				BallJsonData ballJson = Manager<BallsManager>.Get().GetBallJsonData(ballIds[i]);
				BallObj ballObj = Manager<BallsManager>.Get().GetBall(ballIds[i]);
				
				if(!string.IsNullOrEmpty(ballJson.package) && !ballJson.package.Equals("none"))
				{
					if(equippedBall == ballJson.id )
					{
						if(!highPriorityAssetBundles.Contains(ballJson.package))
						{
							highPriorityAssetBundles.Add(ballJson.package);
							
							if(lowPriorityAssetBundles.Contains(ballJson.package))
							{
								lowPriorityAssetBundles.Remove(ballJson.package);
							}
						}
					}else if(ballObj.Quantity > 0)
					{
						if(!highPriorityAssetBundles.Contains(ballJson.package) && !lowPriorityAssetBundles.Contains(ballJson.package))
						{
							lowPriorityAssetBundles.Add(ballJson.package);
						}
					}
				}
			}
			
			CustomizationDownloadsManager.Get().SetRequestsLoadInRam(highPriorityAssetBundles, true);
			CustomizationDownloadsManager.Get().SetRequestsPriority(highPriorityAssetBundles, lowPriorityAssetBundles, false);
		}
		
		/// <summary>
		/// Collects the packages of every slot's fallback items (the Second of each pair), without
		/// duplicates, and flags them to load into RAM. It does nothing when data or the bundle
		/// cache is not ready, and it makes no request when no package was found.
		/// </summary>
		public void LoadEquipFallbacksBundles()
		{
			if(!Manager<PlayerCustomizationDataHolder>.Get().PlayerDataReady() || !CustomizationDownloadsManager.Get().BundleCacheReady())
			{
				return;
			}
			
			List<string> assetBundlesToLoad = new List<string>();
			
			for(int i = 0; i < AllCustomizationHandlerSlots.Count; i++)
			{
				//fallbacks
				List<DALTETEC.Core.Tuple<int,int>> fallbacks = Manager<PlayerCustomizationDataHolder>.Get().GetDataFallbacks(AllCustomizationHandlerSlots[i].slotId);
				
				if(fallbacks != null)
				{
					for(int j = 0; j < fallbacks.Count; j++)
					{
						CustomizationItemData customizationItem = Manager<CharacterCustomizationManager>.Get().GetCustomizationItem(fallbacks[j].Second);
						
						if(!string.IsNullOrEmpty(customizationItem.package))
						{
							assetBundlesToLoad.InsertIfNotPresent(customizationItem.package);
						}
					}
				}
			}
			
			if(assetBundlesToLoad.Count > 0)
			{
				CustomizationDownloadsManager.Get().SetRequestsLoadInRam(assetBundlesToLoad, true);
			}
		}
		
		/// <summary>
		/// Unequips opponent customization first. It then flags to leave RAM every customization
		/// package that holds no equipped item and is not the equipped ball's package; with
		/// keepFallbacksInRam, fallback items also count as equipped. It also flags every ball
		/// package absent from the customization map other than the equipped ball's.
		/// </summary>
		public void UnloadNonEquippedItemsAssetBundles(bool keepFallbacksInRam = false)
		{
			if(!Manager<PlayerCustomizationDataHolder>.Get().PlayerDataReady() || !CustomizationDownloadsManager.Get().BundleCacheReady())
			{
				return;
			}
			
			Manager<OpponentCustomizationDataManager>.Get().UnequipAll();
			
			List<int> allEquippedItems = new List<int>();
			for(int i = 0; i < AllCustomizationHandlerSlots.Count; i++)
			{
				allEquippedItems.AddRange(Manager<PlayerCustomizationDataHolder>.Get().GetDataList(AllCustomizationHandlerSlots[i].slotId));
				
				if(keepFallbacksInRam)
				{
					List<DALTETEC.Core.Tuple<int,int>> fallbacks = Manager<PlayerCustomizationDataHolder>.Get().GetDataFallbacks(AllCustomizationHandlerSlots[i].slotId);
					if(fallbacks != null)
					{
						for(int j = 0; j < fallbacks.Count; j++)
						{
							// Only fallback ids are de-duplicated. Repeated equipped ids from
							// AddRange do not affect the Contains checks below.
							allEquippedItems.InsertIfNotPresent(fallbacks[j].Second);
						}
					}
				}
			}
			
			BallJsonData ballJson = Manager<BallsManager>.Get().GetBallJsonData(Manager<BallsCustomizationDataManager>.Get().GetPlayerEquippedBall());
			
			List<string> bundlesToUnload = new List<string>();
			Dictionary<string, List<CustomizationItemData>> customItemsByPackage = Manager<CharacterCustomizationManager>.Get().GetCustomizationItemsByPackage();
			foreach(KeyValuePair<string, List<CustomizationItemData>> package in customItemsByPackage)
			{
				bool isEquipped = false;
				
				if(ballJson.package != null && ballJson.package.Equals(package.Key))
				{
					isEquipped = true;
				}
				
				if(!isEquipped)
				{
					for(int i = 0; i < package.Value.Count; i++)
					{
						if(allEquippedItems.Contains(package.Value[i].id))
						{
							isEquipped = true;
							break;
						}
					}
				}
				
				if(!isEquipped )
				{
					bundlesToUnload.Add(package.Key);
				}
			}
			
			List<BallObj> ballList = Manager<BallsManager>.Get().GetBallList();
			
			// This pass covers only ball packages absent from the customization map, so a package
			// shared with customization items keeps the decision made above.
			for(int i = 0; i < ballList.Count; i++)
			{
				if(ballList[i].BallData.package != null && !customItemsByPackage.ContainsKey(ballList[i].BallData.package))
				{
					if(ballJson.package == null || !ballJson.package.Equals(ballList[i].BallData.package))
					{
						bundlesToUnload.Add(ballList[i].BallData.package);
					}
				}
			}
			
			CustomizationDownloadsManager.Get().SetRequestsLoadInRam(bundlesToUnload, false);
		}
		
		/// <summary>
		/// Acts on the first slot with this id, and an unknown id does nothing.
		/// </summary>
		public void SaveTmpState(int slotId)
		{
			for(int i = 0; i < AllCustomizationHandlerSlots.Count; i++)
			{
				if(AllCustomizationHandlerSlots[i].slotId == slotId)
				{
					AllCustomizationHandlerSlots[i].customizationHandler.SaveTempState();
					break;
				}
			}
		}
		
		/// <summary>
		/// After the handler rolls back, its restored items and fallbacks are written to the data
		/// holder so stored data matches what is shown.
		/// </summary>
		public void RestoreSavedTempState(int slotId)
		{
			for(int i = 0; i < AllCustomizationHandlerSlots.Count; i++)
			{
				if(AllCustomizationHandlerSlots[i].slotId == slotId)
				{
					AllCustomizationHandlerSlots[i].customizationHandler.RestoreSavedTempState();
					Manager<PlayerCustomizationDataHolder>.Get().SetDataList(AllCustomizationHandlerSlots[i].slotId, AllCustomizationHandlerSlots[i].customizationHandler.GetEquippedItems(), AllCustomizationHandlerSlots[i].customizationHandler.GetTempFallbackDictionary());
					break;
				}
			}
		}
		
		/// <summary>
		/// For the ball slot, the ball manager accepts or rejects the ball, and on success the
		/// stored list becomes that single id with no fallbacks. For other slots, the handler
		/// decides, and on success its full item list and fallbacks replace the stored ones.
		/// Returns false for a rejected item or an unknown slot.
		/// </summary>
		public bool Equip(int slotId, int equipId)
		{
			bool retVal = false;
			
			//balls
			if(slotId == PlayerCustomizationData.DataSlot.BALL)
			{
				if(Manager<BallsCustomizationDataManager>.Get().EquipPlayerBall(equipId))
				{
					List<int> equippedBall = new List<int>();
					equippedBall.Add(equipId);
					Manager<PlayerCustomizationDataHolder>.Get().SetDataList(PlayerCustomizationData.DataSlot.BALL, equippedBall, null);
					retVal = true;
				}
			}else //customization
			{
				for(int i = 0; i < AllCustomizationHandlerSlots.Count; i++)
				{
					if(AllCustomizationHandlerSlots[i].slotId == slotId)
					{
						if(AllCustomizationHandlerSlots[i].customizationHandler.Equip(equipId))
						{
							Manager<PlayerCustomizationDataHolder>.Get().SetDataList(AllCustomizationHandlerSlots[i].slotId, AllCustomizationHandlerSlots[i].customizationHandler.GetEquippedItems(), AllCustomizationHandlerSlots[i].customizationHandler.GetTempFallbackDictionary());
							retVal = true;
						}
						
						break;
					}
				}
			}
			
			return retVal;
		}
		
		/// <summary>
		/// Balls cannot be unequipped here. For other slots, stored data is rewritten only when the
		/// handler reports a change.
		/// </summary>
		public void Unequip(int slotId, int equipId)
		{
			//balls
			if(slotId == PlayerCustomizationData.DataSlot.BALL)
			{
				return;
			}
			
			//customization
			for(int i = 0; i < AllCustomizationHandlerSlots.Count; i++)
			{
				if(AllCustomizationHandlerSlots[i].slotId == slotId)
				{
					if(AllCustomizationHandlerSlots[i].customizationHandler.Unequip(equipId))
					{
						Manager<PlayerCustomizationDataHolder>.Get().SetDataList(AllCustomizationHandlerSlots[i].slotId, AllCustomizationHandlerSlots[i].customizationHandler.GetEquippedItems(), AllCustomizationHandlerSlots[i].customizationHandler.GetTempFallbackDictionary());
					}
					
					break;
				}
			}
		}
		
		/// <summary>
		/// This and the following query methods delegate to the first slot with the id and return
		/// false or null when no slot matches.
		/// </summary>
		public bool IsEquipped(int slotId, int equipId, bool countLoadingItemsToo = false)
		{
			for(int i = 0; i < AllCustomizationHandlerSlots.Count; i++)
			{
				if(AllCustomizationHandlerSlots[i].slotId == slotId)
				{
					return AllCustomizationHandlerSlots[i].customizationHandler.IsEquipped(equipId, countLoadingItemsToo);
				}
			}
			
			return false;
		}
		
		public bool IsEquippable(int slotId, int equipId)
		{
			for(int i = 0; i < AllCustomizationHandlerSlots.Count; i++)
			{
				if(AllCustomizationHandlerSlots[i].slotId == slotId)
				{
					return AllCustomizationHandlerSlots[i].customizationHandler .IsEquippable(equipId, true);
				}
			}
			
			return false;
		}
		
		public bool CantEquipBecauseOfOfficialKit(int slotId, int equipId)
		{
			for(int i = 0; i < AllCustomizationHandlerSlots.Count; i++)
			{
				if(AllCustomizationHandlerSlots[i].slotId == slotId)
				{
					return AllCustomizationHandlerSlots[i].customizationHandler.CantEquipBecauseOfOfficialKit(equipId);
				}
			}
			
			return false;
		}
		
		public bool HasOfficialKit(int slotId)
		{
			for(int i = 0; i < AllCustomizationHandlerSlots.Count; i++)
			{
				if(AllCustomizationHandlerSlots[i].slotId == slotId)
				{
					return AllCustomizationHandlerSlots[i].customizationHandler.IsAnyOfficialKitEquipped();
				}
			}
			
			return false;
		}
		
		public List<int> GetOfficialKitEquippedItems(int slotId)
		{
			for(int i = 0; i < AllCustomizationHandlerSlots.Count; i++)
			{
				if(AllCustomizationHandlerSlots[i].slotId == slotId)
				{
					return AllCustomizationHandlerSlots[i].customizationHandler.GetOfficialKitEquippedItems();
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Filters the value, then sets entry instance of the stored writing list, padding with
		/// empty strings when the list is too short. Example: Count 1 and instance 3 add empty
		/// strings at 1 and 2, then the value at 3. The same list object goes to both the handler
		/// and the holder.
		/// </summary>
		public void Write(int slotId, int instance, string value)
		{
            value = Manager<CharacterCustomizationManager>.Get().FilterStringForWriting(instance, value);

			for(int i = 0; i < AllCustomizationHandlerSlots.Count; i++)
			{
				if(AllCustomizationHandlerSlots[i].slotId == slotId)
				{
					List<string> writingList = Manager<PlayerCustomizationDataHolder>.Get().GetWritingList(slotId);
					
					if(writingList.Count > instance)
					{
						writingList[instance] = value;
					}else
					{
						while(writingList.Count < instance)
						{
							writingList.Add(string.Empty);
						}
						
						writingList.Add(value);
					}
					
					AllCustomizationHandlerSlots[i].customizationHandler.SetWriteInstances(writingList);
					Manager<PlayerCustomizationDataHolder>.Get().SetWritingList(AllCustomizationHandlerSlots[i].slotId, writingList);
					
					break;
				}
			}
		}
		
		/// <summary>
		/// Replaces the writing only if it is null or equals "player" ignoring case; an
		/// out-of-range instance changes nothing. The list is re-sent to the handler and the holder
		/// either way, and the return value says whether the entry was replaced.
		/// </summary>
		public bool OverrideWritingsIfDefault(int slotId, int instance, string value)
		{
			bool changed = false;
            value = Manager<CharacterCustomizationManager>.Get().FilterStringForWriting(instance, value);

			for(int i = 0; i < AllCustomizationHandlerSlots.Count; i++)
			{
				if(AllCustomizationHandlerSlots[i].slotId == slotId)
				{
					List<string> writingList = Manager<PlayerCustomizationDataHolder>.Get().GetWritingList(slotId);
					
					if(writingList.Count > instance)
					{
						if(writingList[instance] == null || writingList[instance].ToLower().Equals("player"))
						{
							writingList[instance] = value;
							changed = true;
						}
					}
					
					AllCustomizationHandlerSlots[i].customizationHandler.SetWriteInstances(writingList);
					Manager<PlayerCustomizationDataHolder>.Get().SetWritingList(AllCustomizationHandlerSlots[i].slotId, writingList);
					
					break;
				}
			}
			
			return changed;
		}
		
		public CharacterCustomizationHandler GetCustomizationHandlerForSlot(int slot)
		{
			for(int i = 0; i < AllCustomizationHandlerSlots.Count; i++)
			{
				if(AllCustomizationHandlerSlots[i].slotId == slot)
				{
					return AllCustomizationHandlerSlots[i].customizationHandler;
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// True only when each slot's handler exists, has initialized and reports its equipped
		/// items loaded; an empty slot list also gives true.
		/// </summary>
		public bool AreAllEquippedItemsLoaded()
		{
			for(int i = 0; i < AllCustomizationHandlerSlots.Count; i++)
			{
				if(!AllCustomizationHandlerSlots[i].handlerInitialized ||  AllCustomizationHandlerSlots[i].customizationHandler == null || !AllCustomizationHandlerSlots[i].customizationHandler.AreEquippedItemsLoaded())
				{
					
					return false;
				}
			}
			
			return true;
		}
		
		/// <summary>
		/// Returns an empty string for a missing list or an out-of-range instance, but a stored
		/// null entry is returned as null.
		/// </summary>
		public string GetWriting(int slotId, int instance)
		{
			List<string> writingList = Manager<PlayerCustomizationDataHolder>.Get().GetWritingList(slotId);
			
			if(writingList != null && writingList.Count > instance)
			{
				return writingList[instance];
			}
			return string.Empty;
		}

        /// <summary>
        /// Sends the holder's current data to the server. No method in this class calls it, so
        /// callers decide when to sync.
        /// </summary>
        public void SynchServer()
        {
            Manager<PlayerCustomizationDataHolder>.Get().SendPlayerDataToServer();
        }
    }
}
