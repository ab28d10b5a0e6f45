/*
 * Applies the opponent's customization, read from PlayerCustomizationDataHolder, to a set of
 * character handler slots and to the opponent's ball. Awake subscribes to each handler's
 * initialization event, tries an immediate apply, then subscribes to new server data. A handler
 * gets its data in ApplyData if it is already initialized, or otherwise in its initialization
 * callback, so whichever event comes last applies the data. Slot id 1 is treated as the ball and
 * goes to BallsCustomizationDataManager, and successful local equips are written back to the data
 * holder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace soccer
{
  public class OpponentCustomizationDataManager : Manager<OpponentCustomizationDataManager> 
  {
    /// <summary>
    /// Each entry pairs a slotId with a handler and a handlerInitialized flag, which the
    /// initialization callback sets.
    /// </summary>
    public List<CustomizationHandlerSlot> AllCustomizationHandlerSlots;
    /// <summary>
    /// Optional spot that handlers are moved to before being activated for preloading.
    /// </summary>
    public Transform outOfViewTrans;


    //-----------------------------------------------------------------------------------------------------------------------
    public void Awake()
    {
      base.Awake();

      // Subscribing before ApplyData runs means that handlers skipped there as uninitialized still
      // get their data through the callback.
      for (int i = 0; i < this.AllCustomizationHandlerSlots.Count; i++)
      {
        AllCustomizationHandlerSlots[i].customizationHandler.OnInitializationFinished += CustomizationHandler_OnInitializationFinished;
      }

      // Covers opponent data that is already present when this manager wakes.
      ApplyData();

      Manager<PlayerCustomizationDataHolder>.Get().OnNewOpponentDataReceivedFromServer += OpponentCustomizationDataManager_OnNewOpponentDataReceivedFromServer;
    }

    private void OpponentCustomizationDataManager_OnNewOpponentDataReceivedFromServer(object sender, EventArgs e)
    {
      ApplyData();
    }

    //-----------------------------------------------------------------------------------------------------------------------
    private void CustomizationHandler_OnInitializationFinished(object sender, System.EventArgs e)
    {
      for (int i = 0; i < this.AllCustomizationHandlerSlots.Count; i++)
      {
        // Finds the slot by reference. A sender of another type casts to null and matches no slot.
        if (AllCustomizationHandlerSlots[i].customizationHandler == (sender as CharacterCustomizationHandler))
        {
          // Turned off before any opponent items are set on this handler.
          AllCustomizationHandlerSlots[i].customizationHandler.EnableTempFallbacks = false;

          // The flag is set before the readiness check, so if data arrives later, ApplyData will
          // treat this slot as ready.
          AllCustomizationHandlerSlots[i].handlerInitialized = true;
          if (Manager<PlayerCustomizationDataHolder>.Get().OpponentDataReady())
          {
            var list = Manager<PlayerCustomizationDataHolder>.Get().GetOpponentDataList(AllCustomizationHandlerSlots[i].slotId);
            var writingList = Manager<PlayerCustomizationDataHolder>.Get().GetOpponentWritingList(AllCustomizationHandlerSlots[i].slotId);
            if (writingList != null)
            {
              // Filters the writing list in place before it reaches the handler, as ApplyData also
              // does.
              Manager<CharacterCustomizationManager>.Get().FilterStringsForWriting(ref writingList);
            }
            // Four cases: items and writing use the combined call, items alone use
            // SetEquippedItems, writing alone uses SetWriteInstances, and when neither exists
            // nothing is applied.
            if (list != null)
            {
              if (writingList != null)
              {
                AllCustomizationHandlerSlots[i].customizationHandler.SetEquippedItemsAndWriteInstances(list, writingList);
              }
              else
              {
                AllCustomizationHandlerSlots[i].customizationHandler.SetEquippedItems(list);
              }
            }
            else if (writingList != null)
            {
              AllCustomizationHandlerSlots[i].customizationHandler.SetWriteInstances(writingList);
            }
          }
        }
      }
    }

    //-----------------------------------------------------------------------------------------------------------------------
    private Coroutine preloadCustomizationDefaultsCoroutine;

    //-----------------------------------------------------------------------------------------------------------------------
    public void PreloadCustomizationDefaults()
    {
      // Prevents a second run while one is in progress; the field is cleared when the run ends, so
      // a later call can start it again.
      if (preloadCustomizationDefaultsCoroutine == null)
        preloadCustomizationDefaultsCoroutine = StartCoroutine(PreloadCustomizationDefaultsCoroutine());
    }

    //-----------------------------------------------------------------------------------------------------------------------
    private IEnumerator PreloadCustomizationDefaultsCoroutine()
    {
      // Waits 1 s, then handles one slot every 0.5 s; three slots take about 2.5 s in total.
      yield return new WaitForSeconds(1f);

      for (int i = 0; i < this.AllCustomizationHandlerSlots.Count; i++)
      {
        // Without outOfViewTrans, handlers are activated wherever they already are.
        if (outOfViewTrans != null)
        {
          this.AllCustomizationHandlerSlots[i].customizationHandler.transform.position = outOfViewTrans.position;
        }
        AllCustomizationHandlerSlots[i].customizationHandler.gameObject.SetActive(true);

        AllCustomizationHandlerSlots[i].customizationHandler.PreloadDefaultItems();
        yield return new WaitForSeconds(0.5f);
      }

      preloadCustomizationDefaultsCoroutine = null;
    }

    //-----------------------------------------------------------------------------------------------------------------------
    public void ApplyData()
    {
      // Does nothing until opponent data is ready; the server-data event calls this again later.
      if (!Manager<PlayerCustomizationDataHolder>.Get().OpponentDataReady())
      {
        return;
      }

      // Slot 1 holds the ball, and only its first id is used.
      var ballList = Manager<PlayerCustomizationDataHolder>.Get().GetOpponentDataList(1);
      if (ballList != null && ballList.Count > 0)
      {
        Manager<BallsCustomizationDataManager>.Get().EquipOpponentBall(ballList[0]);
      }

      for (int i = 0; i < AllCustomizationHandlerSlots.Count; ++i)
      {
        var list = Manager<PlayerCustomizationDataHolder>.Get().GetOpponentDataList(AllCustomizationHandlerSlots[i].slotId);
        var writingList = Manager<PlayerCustomizationDataHolder>.Get().GetOpponentWritingList(AllCustomizationHandlerSlots[i].slotId);

        // Slots whose handler has not finished initializing are skipped here and filled in by the
        // initialization callback.
        if (list != null && AllCustomizationHandlerSlots[i].handlerInitialized)
        {
          if (writingList != null)
          {
            Manager<CharacterCustomizationManager>.Get().FilterStringsForWriting(ref writingList);
            AllCustomizationHandlerSlots[i].customizationHandler.SetEquippedItemsAndWriteInstances(list, writingList);
          }
          else
          {
            AllCustomizationHandlerSlots[i].customizationHandler.SetEquippedItems(list);
          }
        }
        else if (writingList != null && AllCustomizationHandlerSlots[i].handlerInitialized)
        {
          Manager<CharacterCustomizationManager>.Get().FilterStringsForWriting(ref writingList);
          AllCustomizationHandlerSlots[i].customizationHandler.SetWriteInstances(writingList);
        }
      }
    }

    //-----------------------------------------------------------------------------------------------------------------------

    public void Equip(int slotId, int equipId)
    {
      // Slot 1 goes to the ball manager; every other id is looked up among the handler slots.
      switch (slotId)
      {
        case 1:
          {
            var ballEquipped = Manager<BallsCustomizationDataManager>.Get().EquipOpponentBall(equipId);
            if (ballEquipped)
            {
              List<int> ids = new List<int>();
              ids.Add(equipId);

              // Stored only after a successful equip, as a one-item list that replaces the
              // previous ball entry.
              Manager<PlayerCustomizationDataHolder>.Get().SetOpponentDataList(1, ids);
            }
          }
          break;

        default:
          {
            for (int i = 0; i < this.AllCustomizationHandlerSlots.Count; i++)
            {
              if (AllCustomizationHandlerSlots[i].slotId == slotId)
              {
                var success = AllCustomizationHandlerSlots[i].customizationHandler.Equip(equipId);
                if (success)
                {
                  // Stores the handler's whole equipped list rather than just equipId, so the
                  // holder mirrors the handler's actual state after any exclusions.
                  Manager<PlayerCustomizationDataHolder>.Get().SetOpponentDataList(AllCustomizationHandlerSlots[i].slotId, AllCustomizationHandlerSlots[i].customizationHandler.GetEquippedItems());
                }
                // Stops at the first slot with this id; an unknown id does nothing.
                break;
              }
            }
          }
          break;
      }
    }

    //-----------------------------------------------------------------------------------------------------------------------
    public bool HasOfficialKit(int slotId)
    {
      for (int i = 0; i < this.AllCustomizationHandlerSlots.Count; i++)
      {
        if (AllCustomizationHandlerSlots[i].slotId == slotId)
        {
          return AllCustomizationHandlerSlots[i].customizationHandler.IsAnyOfficialKitEquipped();
        }
      }
      // False when no slot has this id.
      return false;
    }

    //-----------------------------------------------------------------------------------------------------------------------
    public List<int> GetOfficialKitEquippedItems(int slotId)
    {
      for (int i = 0; i < this.AllCustomizationHandlerSlots.Count; i++)
      {
        if (AllCustomizationHandlerSlots[i].slotId == slotId)
        {
          return AllCustomizationHandlerSlots[i].customizationHandler.GetOfficialKitEquippedItems();
        }
      }
      // Null when no slot has this id.
      return null;
    }

    //-----------------------------------------------------------------------------------------------------------------------
    public void UnequipAll()
    {
      for (int i = 0; i < this.AllCustomizationHandlerSlots.Count; i++)
      {
        // The data holder's lists are left unchanged, so a later ApplyData may re-equip the stored
        // items.
        AllCustomizationHandlerSlots[i].customizationHandler.UnequipAll(true, true);
      }
    }

    //-----------------------------------------------------------------------------------------------------------------------
    public bool AreAllEquippedItemsLoaded()
    {
      for (int i = 0; i < this.AllCustomizationHandlerSlots.Count; i++)
      {
        // Checks the flag before touching the handler, and a null handler counts as not loaded. An
        // empty slot list returns true.
        if (!AllCustomizationHandlerSlots[i].handlerInitialized || AllCustomizationHandlerSlots[i].customizationHandler == null || !AllCustomizationHandlerSlots[i].customizationHandler.AreEquippedItemsLoaded())
        {
          return false;
        }
      }

      return true;
    }
  }
}
