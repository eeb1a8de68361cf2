/*
 * Shows the player's treasury chest slots and turns clicks on them into chest actions carried out
 * by the TreasuryController singleton. Awake builds one slot per configured root, creates hidden
 * connecting and no-connection overlays, and subscribes to the controller's request, update and
 * chest events; OnDestroy unsubscribes. A status request shows the connecting overlay and empties
 * the slots. The reply rebuilds each slot's state from the server chest array, or, when the reply
 * is failed or empty, shows the no-connection overlay and polls every three seconds. Clicks are
 * dispatched by slot state to confirm, pay-to-speed-up, collect or slot-purchase dialogs. Received
 * opened chests are credited to local progress before their reward animation plays, and a pending
 * extra chest is offered through a purchase dialog once battle-reward screens allow it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TreasuryPanel : MonoBehaviour
{
  /// <summary>
  /// Parents for the slot visuals. A slot's position in this array is its Index, and that is also
  /// the chest index used with the server's chest array and the controller.
  /// </summary>
  [SerializeField]
  private RectTransform[] slotsRoots;
  [SerializeField]
  private TreasuryChestSlot panelChestSlotPrefab;
  [SerializeField]
  private RectTransform noConnectionPanelPrefab;
  [SerializeField]
  private RectTransform connectingPanelPrefab;

  /// <summary>
  /// Slot visuals built in Awake, in the same order as slotsRoots.
  /// </summary>
  private List<TreasuryChestSlot> allSlots = new List<TreasuryChestSlot>();

  private RectTransform noConnectionPanel;
  private RectTransform connectingPanel;
  /// <summary>
  /// Handle of the running CheckConnection poll, or null. It is kept so that starting a new poll
  /// stops the old one first.
  /// </summary>
  private Coroutine checkNoConnection;
  /// <summary>
  /// Non-null while an extra chest offer is waiting or on screen. It blocks a second offer and is
  /// cleared when the dialog closes or the offer is given up.
  /// </summary>
  private Coroutine currentExtraShower;

  /// <summary>
  /// Set to the most recently awakened panel and cleared when that panel is destroyed.
  /// </summary>
  public static TreasuryPanel ActivePanel { get; private set; }

  /// <summary>
  /// Index routing: a value of 0 or more selects allSlots[slotIndex] and goes through the state
  /// dispatch. -999 shows the locked-slot hint, and any other negative value shows the empty-slot
  /// hint.
  /// </summary>
  public void ClickedOnSlot(int slotIndex)
  {
    Debug.LogWarningF("Click on slot {0}", slotIndex);
    if (slotIndex >=0)
    {
      TreasuryChestSlot target = allSlots[slotIndex];
      OnChestSlotClick(target);
    }
    else
    {
      if (slotIndex == -999)
      {
        OnLockedChestClicked();
      }
      else
      {
        OnEmptySlotClicked();
      }
    }
  }

  /// <summary>
  /// Opens the slot purchase dialog; confirming runs BuyLockedSlot with no callbacks.
  /// </summary>
  public static void OnLockedSlotClicked()
  {
    var buySlotDialog = UnityEngine.Object.Instantiate<global::UI.DialogWindows.BuySlotDialog>(UI.WindowPrefabs.Instance.buySlotWindow);
    buySlotDialog.Confirm += () => BuyLockedSlot();
    buySlotDialog.SetupForTreasurySlot();
  }

  /// <summary>
  /// Spends 200 diamonds to unlock one more slot, and does nothing when no treasury slot product id
  /// is configured. With enough diamonds, the price is deducted, the controller unlocks the slot
  /// and a reward window shows, with its two callbacks forwarding to onSuccess or onFailed when
  /// given. Without enough diamonds, a diamond pack offer appears; if it reports success, the
  /// purchase dialog reopens so the player can confirm again. Neither callback is called on that
  /// path.
  /// </summary>
  public static void BuyLockedSlot(Action onSuccess = null, Action onFailed = null)
  {
    var slotPrice = 200;
    var slotProductId = SingletonBehaviour<Game.Settings.PlayerSettings>.Instance.TreasurySlotProductId;

    if (string.IsNullOrEmpty(slotProductId))
    {
      return;
    }

    if (Local.PlayerProgress.Instance.Diamond >= slotPrice)
    {
      Local.PlayerProgress.Instance.Diamond -= slotPrice;
      SingletonMonoBehaviour<TreasuryController>.Instance.UnlockSlot();

      var rewardWindow = UnityEngine.Object.Instantiate<global::UI.DialogWindows.UniversalRewardWindow>(UI.WindowPrefabs.Instance.universalRewardWindow);
      rewardWindow.Show(global::UI.DialogWindows.UniversalRewardWindow.Special.SquadSlot, () =>
      {
        if (onSuccess != null)
        {
          onSuccess();
        }
      }, () =>
      {
        if (onFailed != null)
        {
          onFailed();
        }
      }, "treasury_slot_unlocked_congrat");
    }
    else
    {
      global::UI.DialogWindows.BuyDiamondPackDialog.ShowForExpansiveAction(slotPrice, isOk =>
      {
        if (isOk)
        {
          OnLockedSlotClicked();
        }
      });
    }
  }

  /// <summary>
  /// Creates a slot under parent at its local origin and unit scale, so it takes the parent's place
  /// and size. It then tags the slot with index and starts it empty.
  /// </summary>
  private TreasuryChestSlot BuildSlotVisual(Transform parent, int index)
  {
    var newSlot = UnityEngine.Object.Instantiate<TreasuryChestSlot>(panelChestSlotPrefab);
    var tr = newSlot.transform;
    tr.SetParent(parent);
    tr.localPosition = Vector3.zero;
    tr.localScale = Vector3.one;
    newSlot.Index = index;
    newSlot.BuildEmpty();
    return newSlot;
  }

  private void Awake()
  {
    ActivePanel = this;
    // Each root gets a slot whose Index is i, and clicks on it go through OnChestSlotClick.
    for (int i = 0; i < slotsRoots.Length; i++)
    {
      var newSlot = BuildSlotVisual(slotsRoots[i], i);
      allSlots.Add(newSlot);

      newSlot.OnClick += OnChestSlotClick;
    }

    //Создаем превентивные попапы "Нет интернета" и "Подключение"
    noConnectionPanel = UnityEngine.Object.Instantiate<RectTransform>(noConnectionPanelPrefab);
    // Parented to the panel so the overlay sits over it. Both overlays start hidden and are
    // toggled by OnTreasuryRequested, OnTreasuryUpdated and Update.
    noConnectionPanel.SetParent(transform);
    noConnectionPanel.localPosition = Vector3.zero;
    noConnectionPanel.localScale = Vector3.one;
    noConnectionPanel.gameObject.SetActive(false);

    connectingPanel = UnityEngine.Object.Instantiate<RectTransform>(connectingPanelPrefab);
    connectingPanel.SetParent(transform);
    connectingPanel.localPosition = Vector3.zero;
    connectingPanel.localScale = Vector3.one;
    connectingPanel.gameObject.SetActive(false);

    // Subscribed before the status request below, so a reply raised during that call still reaches
    // this panel.
    SingletonMonoBehaviour<TreasuryController>.Instance.OnTreasuryRequested += OnTreasuryRequested;
    SingletonMonoBehaviour<TreasuryController>.Instance.OnTreasuryUpdated += OnTreasuryUpdated;
    SingletonMonoBehaviour<TreasuryController>.Instance.OnChestReceived += OnChestReceived;
    SingletonMonoBehaviour<TreasuryController>.Instance.OnAdditionalChestReceived += OnAdditionalChestReceived;

    // When RequestTreasuryStatus returns false, the panel brings itself in line with the
    // controller's state. With a request in flight or no cached status, it shows the connecting
    // state, and with no cached status it also clears the cache and asks again. Otherwise it
    // renders the cached status right away.
    if (!SingletonMonoBehaviour<TreasuryController>.Instance.RequestTreasuryStatus())
    {
      if (SingletonMonoBehaviour<TreasuryController>.Instance.IsTreasuryRequestInProgress || SingletonMonoBehaviour<TreasuryController>.Instance.LastTreasuryStatus == null)
      {
        OnTreasuryRequested();
        if (SingletonMonoBehaviour<TreasuryController>.Instance.LastTreasuryStatus == null)
        {
          SingletonMonoBehaviour<TreasuryController>.Instance.InvalidateTreasuryCache();
          SingletonMonoBehaviour<TreasuryController>.Instance.RequestTreasuryStatus();
        }
      }
      else
      {
        OnTreasuryUpdated(SingletonMonoBehaviour<TreasuryController>.Instance.LastTreasuryStatus);
      }
    }
  }

  private void StartCheckConnection()
  {
    // Stopping first keeps at most one poll running.
    StopCheckConnection();
    checkNoConnection = StartCoroutine(CheckConnection());
  }

  /// <summary>
  /// The first request comes 3 seconds after start, then one every 3 seconds. Each pass clears the
  /// controller's cache before requesting, and a usable reply reaching OnTreasuryUpdated hides the
  /// overlay.
  /// </summary>
  private IEnumerator CheckConnection()
  {
    yield return new WaitForSeconds(3);

    while (noConnectionPanel.gameObject.activeSelf)
    {
      //Периодически спрашиваем статус панели - если панель не активна, то этот цикл завершится
      SingletonMonoBehaviour<TreasuryController>.Instance.InvalidateTreasuryCache();
      SingletonMonoBehaviour<TreasuryController>.Instance.RequestTreasuryStatus();
      yield return new WaitForSeconds(3);
    }

    // Cleared on a natural finish so StopCheckConnection does not try to stop a coroutine that has
    // already ended.
    checkNoConnection = null;
  }

  private void StopCheckConnection()
  {
    if (checkNoConnection != null)
    {
      StopCoroutine(checkNoConnection);
      checkNoConnection = null;
    }
  }

  private void OnDestroy()
  {
    ActivePanel = null;
    // The controller singleton may already be gone when the scene is torn down, so unsubscribing
    // is skipped in that case.
    if (SingletonMonoBehaviour<TreasuryController>.Instance != null)
    {
      SingletonMonoBehaviour<TreasuryController>.Instance.OnTreasuryRequested -= OnTreasuryRequested;
      SingletonMonoBehaviour<TreasuryController>.Instance.OnTreasuryUpdated -= OnTreasuryUpdated;
      SingletonMonoBehaviour<TreasuryController>.Instance.OnChestReceived -= OnChestReceived;
      SingletonMonoBehaviour<TreasuryController>.Instance.OnAdditionalChestReceived -= OnAdditionalChestReceived;
    }
  }

  /// <summary>
  /// Handles a chest that the server reports as opened. A null chest is ignored, and any other
  /// state is only logged.
  /// </summary>
  private void OnChestReceived(Protocol.Progress.TreasureChest chest)
  {
    if(chest == null)
    {
      return;
    }

    if(chest.State == Protocol.Progress.TreasureChest.StateType.Opened)
    {
      // Negative gold or diamond amounts count as 0. Rewards are granted only if there are heroes,
      // items or a positive currency amount.
      var gold = Math.Max(0, chest.Gold);
      var diamond = Math.Max(0, chest.Diamond);
      if (chest.Heroes != null || chest.Items != null || gold > 0 || diamond > 0)
      {
        // Each converted reward is applied to local progress and reported to analytics, then
        // progress is saved once.
        var rewards = HAPClient.ClientUtils.ConvertNetRewardToLocalReward(
          new Protocol.PvP.GameEnd.RewardInfo(0, gold, diamond, chest.Heroes, chest.Items));
        foreach (var reward in rewards)
        {
          Local.PlayerProgress.Instance.TakeReward(reward);
          GameAnalyticsTracker.ObtainGameRewardFromPlace(reward,
            GameAnalyticsTracker.ObtainPlace.Treasury, 0);
        }

        Local.PlayerProgress.Instance.Save();

        //Shower
        TreasuryChestSlot chestSlot = null;
        // A Slot of -1 or lower marks an extra chest with no panel slot, so a temporary slot
        // visual is built under the panel at world origin to animate it.
        if(chest.Slot > -1)
        {//Regular treasury chest
          chestSlot = allSlots[chest.Slot];
        }
        else
        {//Extra chest
          chestSlot = BuildSlotVisual(transform, -1);
          chestSlot.transform.position = Vector3.zero;
          chestSlot.BuildForChest(chest.ChestId);
        }

        // The reward window opens after the fly animation, and the slot's middle animation runs
        // just before hero rewards are shown.
        StartCoroutine(chestSlot.StartFlyAnimation(() =>
        {
          var rewardsShower = UnityEngine.Object.Instantiate<GameEvent.EventRewardWindowShower>(UI.WindowPrefabs.Instance.dummyEventShowerWindow);
          rewardsShower.SetBeforeHeroRewardAction(() =>
          {
            chestSlot.StartMiddleAnimation(rewardsShower);
          });
          rewardsShower.ShowRewardsOnClosing(null, rewards, null);
        }));
      }

      //Удаляем открытый сундук
      var currentSlot = chest.Slot;
      //Логически
      SingletonMonoBehaviour<TreasuryController>.Instance.DropChest(currentSlot);
      //Визуально (допсундук на видимый слот нас не интересует)
      if (currentSlot >= 0 && currentSlot < allSlots.Count)
      {
        // Only a slot index inside allSlots is rebuilt as empty. The chest is dropped from the
        // controller in every opened case, even when there was nothing to grant.
        allSlots[currentSlot].BuildEmpty();
      }
    }
    else
    {
      Debug.LogWarningF("Received chest with non-opened state: {0}", chest.State);
    }
  }

  private void OnAdditionalChestReceived(Protocol.Progress.TreasureChest chest)
  {
    //Пока что ничем не отличается от обычного
    OnChestReceived(chest);
  }

  /// <summary>
  /// Shows the connecting overlay and empties every slot until OnTreasuryUpdated delivers a result.
  /// </summary>
  private void OnTreasuryRequested()
  {
    connectingPanel.gameObject.SetActive(true);
    noConnectionPanel.gameObject.SetActive(false);

    ResetSlots();
  }

  /// <summary>
  /// Renders a treasury status. The slots are filled only when the status has at least one chest
  /// entry and the progress client's last connection succeeded. Otherwise, the no-connection
  /// overlay appears, polling starts and all slots are emptied.
  /// </summary>
  private void OnTreasuryUpdated(Protocol.Progress.Treasury treasury)
  {
    connectingPanel.gameObject.SetActive(false);

    if (treasury != null 
      && treasury.Chests != null
      && treasury.Chests.Length > 0
      && HAPClient.ClientBase<HAPClient.Progress.ClientProgress>.Instance.IsLastConnectionSuccess)
    {//Сервер ответил, что у нас есть сундуки - показываем их
      var chestArray = treasury.Chests;
      var activeSlotsCount = allSlots.Count;

      //Ищем первый отопенный сундук в массиве
      int openingIndex = -1;
      var stopOpeningNow = false;
      var stopOpeningTime = DateTime.MaxValue;

      // The first non-null chest whose Timer is not long.MaxValue is the one being opened.
      // stopOpeningNow is true while its end time, converted from server time, is still ahead of
      // the current UTC time.
      for (var i = 0; i < chestArray.Length; i++)
      {
        var t = chestArray[i];
        if (t != null && t.Timer != long.MaxValue)
        {
          stopOpeningTime = GameCore.ConvertServerTimeToDateTime(t.Timer);
          stopOpeningNow = stopOpeningTime > GameCore.CurrentTimeUtc;
          openingIndex = i;
          break;
        }
      }

      var slotVisual = allSlots[0];
      // For each slot i: if i is past the end of the chest array, the slot is Locked, and a null
      // entry is Empty. If a chest is opening, that chest's slot shows in-progress or done and
      // every other chest is disallowed; if none is opening, every chest may be opened. For
      // example, 2 chest entries and 4 slots leave slots 2 and 3 locked.
      for(var i = 0; i < activeSlotsCount; i++)
      {
        var slotLocked = i >= chestArray.Length;
        slotVisual = allSlots[i];
        if(slotLocked)
        {
          slotVisual.BuildLocked();
        }
        else
        {
          var chestInfo = chestArray[i];
          if (chestInfo != null)
          {
            slotVisual.BuildForChest(chestInfo.Id);
            if (openingIndex >= 0)
            {
              if (openingIndex == i)
              {
                if (stopOpeningNow)
                {
                  slotVisual.BuildOpeningInProgress(stopOpeningTime);
                }
                else
                {
                  slotVisual.BuildOpeningDone();
                }
              }
              else
              {
                slotVisual.BuildDisallowed();
              }
            }
            else
            {
              slotVisual.BuildOpeningAllowed();
            }
          }
          else
          {
            slotVisual.BuildEmpty();
          }
        }
      }

      // Runs only in the hub and before the first event progress state has arrived. It requests
      // all event progress and copies DailyBonusTime from the controller's cached status.
      if (StateManager.CurrentState == StateManager.State.Hub && !HAPClient.Progress.HandlerEventProgress.IsFirstProgressStateReceived)
      {//На хабе сервер прислал ответ на treasury - запрашиваем события (возможно с бонусом за посещение хаба)
        Debug.LogWarningF("Request all progress of events from treasury module.");

        //Посылаем запрос о прогрессе событий
        HAPClient.ClientBase<HAPClient.Progress.ClientProgress>.Instance.RequestProgressOfAllEvents();
        var lastTreasure = SingletonMonoBehaviour<TreasuryController>.Instance.LastTreasuryStatus;
        //сервер выдает нам бонус за посещение хаба, берем его время и сохраняем 
        Local.PlayerProgress.DailyBonusTime = lastTreasure.DailyBonusTime;
      }

      // A usable reply hides the no-connection overlay and ends polling.
      noConnectionPanel.gameObject.SetActive(false);
      StopCheckConnection();

      // An extra chest is offered once; while currentExtraShower is set, further statuses only log
      // a warning.
      if (treasury.ExtraChest != null)
      {
        if (currentExtraShower == null)
        {
          // The offer waits in WaitBattleRewardsEnds until screen switching and battle rewards
          // allow it. It then needs a positive extra opening price and chest settings for the
          // chest id.
          currentExtraShower = Coroutiner.StartCoroutine(WaitBattleRewardsEnds(() =>
          {
            var currentExtraPrice = SingletonMonoBehaviour<TreasuryController>.Instance.GetExtraOpeningCost(treasury.ExtraChest.Id);
            var chestSettings = SingletonMonoBehaviour<TreasuryController>.Instance.GetChestSettings(treasury.ExtraChest.Id);
            if(currentExtraPrice != null && currentExtraPrice > 0 && chestSettings != null)
            {
              var currentState = StateManager.CurrentState;
              // The three battle reward states use the ExtraOpenMessage; any other state uses the
              // DeferredExtraOpenMessage.
              var extraRewardWindow = currentState == StateManager.State.BattleReward
                  || currentState == StateManager.State.BattleRewardEventPvP
                 || currentState == StateManager.State.BattleRewardPvP;

              var currentMessage = extraRewardWindow ? chestSettings.ExtraOpenMessage 
                : chestSettings.DeferredExtraOpenMessage;

              var currentCost = currentExtraPrice;
              var dialog = UnityEngine.Object.Instantiate<global::UI.DialogWindows.BuyChestDialog>(UI.WindowPrefabs.Instance.buyChestWindow);
              
              // Closing the dialog frees currentExtraShower for the next extra chest, and
              // cancelling drops the chest in the controller.
              dialog.Closed += () =>
              {
                currentExtraShower = null;
              };

              dialog.Cancel += () =>
              {
                SingletonMonoBehaviour<TreasuryController>.Instance.DropAdditionalChest();
              };

              // With too little gold, a coin pack offer appears: success opens the extra chest
              // (slot -1) at this cost, and failure drops it. With enough gold, the chest opens at
              // once.
              dialog.Confirm += () =>
              {
                if (Local.PlayerProgress.Instance.Gold < currentCost)
                {
                  global::UI.DialogWindows.BuyCoinPackDialog.ShowForExpansiveAction(currentCost, isOk =>
                  {
                    if (isOk)
                    {
                      ApplyOpenChestAction(-1, currentCost);
                    }
                    else
                    {
                      SingletonMonoBehaviour<TreasuryController>.Instance.DropAdditionalChest();
                    }
                  }, global::UI.DialogWindows.BuyCoinPackDialog.ShowType.TresuryChest);
                }
                else
                {
                  ApplyOpenChestAction(-1, currentCost);
                }
              };
              dialog.BuildForChest(currentCost, "chest_msg_extra_title", currentMessage, "chest_msg_extra_btn", treasury.ExtraChest.Id);

              GameAnalyticsTracker.GetExtraChest();
            }
            else
            {
              Debug.LogErrorF("Price of chest is 0!");
              // Clearing the handle lets a later status offer the chest again.
              currentExtraShower = null;
            }
          }));
        }
        else
        {
          Debug.LogWarningF("Treasury already show extra chest now!");
        }
      }
    }
    else
    {
      noConnectionPanel.gameObject.SetActive(true);
      StartCheckConnection();

      ResetSlots();
    }
  }

  /// <summary>
  /// Pays cost to open the chest in slot, where -1 means the extra chest. If a panel slot has
  /// meanwhile reached OpeningDone, it is collected through the free path instead of being charged.
  /// </summary>
  private void ApplyOpenChestAction(int slot, int cost)
  {
    if(slot >=0 && slot < allSlots.Count)
    {
      var baseSlot = allSlots[slot];
      if(baseSlot.CurrentState == TreasuryChestSlot.States.OpeningDone)
      {
        OnGetChestClicked(baseSlot);
        return;
      }
    }

    SingletonMonoBehaviour<TreasuryController>.Instance.OpenChest(slot, true, cost);
  }

  /// <summary>
  /// Runs callback only after StateManager finishes switching, plus one more frame. On a battle
  /// reward screen, it also waits until that screen allows the extra chest. While configs are
  /// reloading, it gives up and clears currentExtraShower, and a null callback ends it at once.
  /// </summary>
  private IEnumerator WaitBattleRewardsEnds(Action callback)
  {
    if(callback == null)
    {
      yield break;
    }

    while (StateManager.IsSwitching)
    {
      yield return null;
    }
    yield return null;

    if(Preloader.Instance.IsWaitingForConfigsReloadNow)
    {
      Debug.LogWarning("Waiting for new configs update now. Skip extra chest showing.");
      currentExtraShower = null;
      yield break;
    }

    var battleRewardState = StateManager.Current as StateBattleReward;
    if(battleRewardState != null)
    {
      while (!battleRewardState.RewardScreen.CanShowExtraChest)
      {
        yield return null;
      }
    }

    callback();
  }

  private void ResetSlots()
  {
    foreach (var slot in allSlots)
      slot.BuildEmpty();
  }

  /// <summary>
  /// Ignored while a battle reward screen is still showing its rewards. Otherwise the slot's state
  /// chooses the action: Locked buys a slot, OpeningAllowed asks to start opening, Disallowed and
  /// InProgress offer a paid instant open, OpeningDone collects, and Empty shows a hint.
  /// </summary>
  private void OnChestSlotClick(TreasuryChestSlot slot)
  {
    var battleRewardState = StateManager.Current as StateBattleReward;
    if (battleRewardState != null && !battleRewardState.RewardScreen.IsRewardsShowed)
    {
      Debug.LogWarning("Cannot interact with treasury panel. Rewards showing now.");
      return;
    }

    switch (slot.CurrentState)
    {
      case TreasuryChestSlot.States.Locked:
        OnLockedSlotClicked();
        break;
      case TreasuryChestSlot.States.OpeningAllowed:
        OnOpenChestClicked(slot);
        break;
      case TreasuryChestSlot.States.OpeningDisallowed:
      case TreasuryChestSlot.States.OpeningInProgress:
        OnOpenNowChestClicked(slot);
        break;
      case TreasuryChestSlot.States.OpeningDone:
        OnGetChestClicked(slot);
        break;
      case TreasuryChestSlot.States.Empty:
        OnEmptySlotClicked();
        break;
    }
  }

  /// <summary>
  /// The hint gets a button that starts a PvP battle only when PvP is unlocked; otherwise the
  /// button text is empty.
  /// </summary>
  private void OnEmptySlotClicked()
  {//Подсказка
    var dialog = UnityEngine.Object.Instantiate<global::UI.DialogWindows.TextDialog>(UI.WindowPrefabs.Instance.textDialogPrefab);

    string button = string.Empty;
    if(Local.PlayerProgress.Instance.Info.PvP)
    {
      button = "tut pvp but";
      dialog.Confirm += () =>
      {
        HubScreen.StartBattle(Game.Battle.BattleController.Mode.PvP);
      };
    }
    dialog.LocalizeAndShow("treasury_empty_slot_title", "treasury_empty_slot_descr", button);
  }

  /// <summary>
  /// Hint for a locked slot, reached through ClickedOnSlot with -999.
  /// </summary>
  private void OnLockedChestClicked()
  {//Подсказка
    var dialog = UnityEngine.Object.Instantiate<global::UI.DialogWindows.TextDialog>(UI.WindowPrefabs.Instance.textDialogPrefab);

    string button = string.Empty;
    dialog.LocalizeAndShow("treasure_receive_pve_slot_title", "treasure_receive_pve_slot_descr", button);
  }

  /// <summary>
  /// Asks for confirmation, then calls OpenChest for the slot without payment. Nothing is shown
  /// when the slot has no chest settings.
  /// </summary>
  private void OnOpenChestClicked(TreasuryChestSlot slot)
  {
    var chestSettings = SingletonMonoBehaviour<TreasuryController>.Instance.GetChestSettingsInSlot(slot.Index);
    if(chestSettings != null)
    {
      var dialog = UnityEngine.Object.Instantiate<global::UI.DialogWindows.UniversalConfirmDialog>(UI.WindowPrefabs.Instance.universalConfirmWindowPrefab);
      dialog.Confirm += () =>
      {
        SingletonMonoBehaviour<TreasuryController>.Instance.OpenChest(slot.Index, false);
      };
      dialog.ShowChestOpenConfirmation(chestSettings);
    }
  }


  /// <summary>
  /// Offers a paid instant opening. The slot's fast price is scaled by remaining minutes over the
  /// chest's full opening time, then rounded up to a multiple of 5: a price of 100 with 31 of 60
  /// minutes left gives ceil(3100 / 300) * 5 = 55. Remaining minutes are truncated, so with under
  /// one minute left the full price stays.
  /// </summary>
  private void OnOpenNowChestClicked(TreasuryChestSlot slot)
  {
    int? fastOpenPrice = slot.FastOpeningPrice;
    int? slotIndex = slot.Index;

    if (fastOpenPrice != null && fastOpenPrice > 0)
    {
      var chestSettings = SingletonMonoBehaviour<TreasuryController>.Instance.GetChestSettingsInSlot(slot.Index);
      var currentCost = fastOpenPrice.Value;

      if (chestSettings != null && (long)slot.timeRemain.TotalMinutes > 0)
      {
        currentCost = (int) Math.Ceiling((currentCost * (long) slot.timeRemain.TotalMinutes) / (double) (chestSettings.OpeningTimeMinutes*5))*5;
      }


      // Without chest settings, no dialog appears.
      if (chestSettings != null)
      {
        var dialog = UnityEngine.Object.Instantiate<global::UI.DialogWindows.BuyChestDialog>(UI.WindowPrefabs.Instance.buyChestWindow);
        dialog.BuildForChest(currentCost, "chest_msg_fast_title", chestSettings.FastOpenMessage, "chest_msg_fast_btn", chestSettings.Id);
        dialog.Confirm += () =>
        {
          if (Local.PlayerProgress.Instance.Gold < currentCost)
          {
            // After a successful coin purchase, the method runs again, so the price is recomputed
            // from the remaining time and a new dialog is shown.
            global::UI.DialogWindows.BuyCoinPackDialog.ShowForExpansiveAction(currentCost, isOk =>
            {
              if (isOk)
              {
                OnOpenNowChestClicked(slot);
              }
            }, global::UI.DialogWindows.BuyCoinPackDialog.ShowType.TresuryChest);
          }
          else
          {
            // Paid opening goes through ApplyOpenChestAction, which collects for free if the slot
            // has already finished.
            ApplyOpenChestAction(slotIndex.Value, currentCost);
          }
        };
      }
    }
    else
    {
      Debug.LogErrorF("Price of chest is 0!");
    }
  }

  /// <summary>
  /// Collects a finished chest by calling OpenChest without payment.
  /// </summary>
  private void OnGetChestClicked(TreasuryChestSlot slot)
  {
    SingletonMonoBehaviour<TreasuryController>.Instance.OpenChest(slot.Index, false);
  }

  /// <summary>
  /// While neither overlay is visible, a lost progress client connection shows the no-connection
  /// overlay. The check then pauses until both overlays are hidden again.
  /// </summary>
  private void Update()
  {
    if (noConnectionPanel.gameObject.activeSelf || connectingPanel.gameObject.activeSelf)
      return;

    if (!HAPClient.ClientBase<HAPClient.Progress.ClientProgress>.Instance.IsConnected)
    {
      noConnectionPanel.gameObject.SetActive(true);
    }
  }
}
