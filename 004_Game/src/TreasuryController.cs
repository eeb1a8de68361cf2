using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Game.Common;
using Game.Settings;
using HAPClient;
using HAPClient.Progress;
using LocalNotifications;
using Protocol;
using Protocol.Progress;
using UI;
using UI.DialogWindows;
using UnityEngine;
using UnityEngine.Events;

using Object = System.Object;
using Rarity = Game.Settings.Rarity;

public class TreasuryController : ControllerSingletonAbstract<TreasuryController>
{
    [SerializeField]
    private Sprite chestIconCommonBottom;        // Иконка обычного сундука
    [SerializeField]
    private Sprite chestIconRareBottom;          // Иконка редкого сундука
    [SerializeField]
    private Sprite chestIconEpicBottom;          // Иконка эпического сундука
    [SerializeField]
    private Sprite chestIconLegendaryBottom;     // Иконка легендарного сундука
    [SerializeField]
    private Sprite chestIconCommonTop;           // Иконка обычного сундука
    [SerializeField]
    private Sprite chestIconRareTop;             // Иконка редкого сундука
    [SerializeField]
    private Sprite chestIconEpicTop;             // Иконка эпического сундука
    [SerializeField]
    private Sprite chestIconLegendaryTop;        // Иконка легендарного сундука

    /// <summary>
    /// цена последней покупки 
    /// </summary>
    private int lastPurchasePrice;
    
    public Action OnTreasuryRequested = () => {};                           // События при запросе (или получении) состояния сундуков
    public Action<Treasury> OnTreasuryUpdated = (a) => { };                 // События при обновлении состояния сундуков
    public Action<TreasureChest> OnChestReceived = (a) => { };              // События при обновлении состояния сундука
    public Action<TreasureChest> OnAdditionalChestReceived = (a) => { };    // События при обновлении состояния дополнительного сундука

    /// <summary>
    /// is cached last treasury status
    /// </summary>
    private bool isCacheValid = false;

    /// <summary>
    /// Show warning about full treasury only once at session
    /// </summary>
    private bool isFullTreasuryWarningAlreadyShowed = false;

    /// <summary>
    /// does treasury have locked empty slots
    /// </summary>
    private bool isHasLockedSlots = false;

    public Treasury LastTreasuryStatus                  // Состояние сундуков на последний запрос
    {
        get;
        private set;
    }

    public bool IsTreasuryRequestInProgress                   // Является ли запрос состояния сундуков активным
    {
        get; 
        private set;
    }

    public bool IsLastOperationInProgress               // Текущая операция еще не выполнена
    {
        get; 
        private set;
    }

    /// <summary>
    /// получиен ли ответ после окончания PvE
    /// </summary>
    public bool IsPvEChestResultReceived { get; set; }

    /// <summary>
    /// последний потерянный хестный сундук либо null 
    /// </summary>
    public TreasureChestSettings LastLostTreasuryChest { get; set; }
    

    /// <summary>
    /// Получить описание сундука по идентификатору
    /// </summary>
    /// <param name="chestId">Идентификатор сундука</param>
    /// <returns>Описание сундука или null если описание недоступно</returns>
    public TreasureChestSettings GetChestSettings(int chestId)
    {
        return TreasureChestSettings.GetInstance(chestId);
    }

    /// <summary>
    /// Получить описание сундука из ячейки в хранилище
    /// </summary>
    /// <param name="slot">Номер ячейки</param>
    /// <returns>Описание сундука или null если описание недоступно</returns>
    public TreasureChestSettings GetChestSettingsInSlot(int slot)
    {
        if (LastTreasuryStatus != null && LastTreasuryStatus.Chests != null)
        {
            var chest = slot < 0 ? LastTreasuryStatus.ExtraChest : LastTreasuryStatus.Chests[slot];
            return chest != null ? GetChestSettings(chest.Id) : null;            
        }
        Debug.LogErrorF("treasury is NULL");
        return null;
    }

    /// <summary>
    /// Получить описание последнего сундука из хранилища
    /// </summary>
    /// <returns>Описание сундука или null если описание недоступно</returns>
    public TreasureChestSettings GetLastChestSettings()
    {
        var lastIndexWithChest = GetLastChestSettingsSlot();
        return lastIndexWithChest < 0 ? null : GetChestSettingsInSlot(lastIndexWithChest);
    }

    /// <summary>
    /// Получить слот с последним сундуком из хранилища
    /// </summary>
    /// <returns>Номер слота или -1</returns>
    public int GetLastChestSettingsSlot()
    {
        if (LastTreasuryStatus == null || LastTreasuryStatus.Chests == null)
        {
            return -1;
        }

        int slotsCount = LastTreasuryStatus.Chests.Length;
        for (int i = slotsCount - 1; i >= 0; i--)
        {
            var chest = GetChestSettingsInSlot(i);
            if (chest != null)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Получить слот с последним сундуком с заданным id из хранилища
    /// </summary>
    /// <param name="id">значение id сундука</param>
    /// <returns>Номер слота или -1</returns>
    public int GetLastSlotWithId(int id)
    {
        if (LastTreasuryStatus == null || LastTreasuryStatus.Chests == null)
        {
            return -1;
        }

        int slotsCount = LastTreasuryStatus.Chests.Length;
        for (int i = slotsCount - 1; i >= 0; i--)
        {
            var chest = GetChestSettingsInSlot(i);
            if (chest != null && chest.Id == id)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Получить нижний спрайт сундука по идентификатору. 
    /// </summary>
    /// <param name="chestId">Идентификатор сундука</param>
    /// <returns>нижний спрайт сундука или null, если спрайт не обнаружен</returns>
    public Sprite GetBottomSpriteOfChest(int chestId)
    {
        TreasureChestSettings chestSettings = GetChestSettings(chestId);
        if (chestSettings != null)
        {
            switch (chestSettings.Rarity)
            {
                case Rarity.Common:
                    return chestIconCommonBottom;
                case Rarity.Rare:
                    return chestIconRareBottom;
                case Rarity.Epic:
                    return chestIconEpicBottom;
                case Rarity.Legendary:
                    return chestIconLegendaryBottom;
            }
        }
        return null;
    }

    /// <summary>
    /// Получить верхний спрайт описания сундука по идентификатору. 
    /// </summary>
    /// <param name="chestId">Идентификатор сундука</param>
    /// <returns>верхний спрайт сундука или null, если спрайт не обнаружен</returns>
    public Sprite GetTopSpriteOfChest(int chestId)
    {
        TreasureChestSettings chestSettings = GetChestSettings(chestId);
        if (chestSettings != null)
        {
            switch (chestSettings.Rarity)
            {
                case Rarity.Common:
                    return chestIconCommonTop;
                case Rarity.Rare:
                    return chestIconRareTop;
                case Rarity.Epic:
                    return chestIconEpicTop;
                case Rarity.Legendary:
                    return chestIconLegendaryTop;
            }
        }
        return null;
    }

    /// <summary>
    /// Получить нижний спрайт сундука из хранилища
    /// </summary>
    /// <param name="slot">Номер ячейки</param>
    /// <returns>нижний спрайт сундука или null если описание недоступно</returns>
    public Sprite GetSpriteOfChestInSlot(int slot)
    {
        var chestDescription = GetChestSettingsInSlot(slot);
        return chestDescription != null ? GetBottomSpriteOfChest(chestDescription.Id) : null;
    }

    /// <summary>
    /// Получить цену быстрого открытия конкретного сундука
    /// </summary>
    /// <param name="chestId"></param>
    /// <returns></returns>
    public int GetFastOpeningCost(int chestId)
    {
        TreasureChestSettings chestSettings = GetChestSettings(chestId);
        if (chestSettings != null)
        {
            return chestSettings.FastOpeningPrice;
        }
        return 0;
    }

    /// <summary>
    /// Получить цену добавления конкретного сундука в выигрыш
    /// </summary>
    /// <param name="chestId"></param>
    /// <returns></returns>
    public int GetExtraOpeningCost(int chestId)
    {
        TreasureChestSettings chestSettings = GetChestSettings(chestId);
        if (chestSettings != null)
        {
            return chestSettings.ExtraOpeningPrice;
        }
        return 0;
    }

    /// <summary>
    /// Invalidate the Treasury cached data to enforce receiving fresh data from server.
    /// </summary>
    public void InvalidateTreasuryCache()
    {
        this.isCacheValid = false;
    }

    /// <summary>
    /// Запрос на получение состояния сундуков. Может запрашиваться периодически.
    /// </summary>
    /// <returns>Возвращает сделан ли запрос параметров (запрос может быть уже выполняется по другим причинам)</returns>
    public bool RequestTreasuryStatus()
    {
        // Do not allow many requests at the same time.
        if (this.IsTreasuryRequestInProgress)
        {
            return true;
        }

        if (isCacheValid && LastTreasuryStatus != null)
        {
            Debug.LogWarning("Treasury cache is valid. Skip request status.");
            return false;
        }

        TreasuryQuery request = new TreasuryQuery();
        request.OnSended += 
        (message, success) =>
        {
            if (success)
            {
                if(LastTreasuryStatus == null)
                {
                    OnTreasuryRequested();
                }
            }
            else
            {
                this.IsTreasuryRequestInProgress = false;
                this.OnTreasuryUpdated(null);
            }
        };

        request.OnConfirm += (message, answer) => this.IsTreasuryRequestInProgress = false;

        // Send request
        this.IsTreasuryRequestInProgress = true;
        ClientProgress.Instance.Send(request);
        
        if (LastTreasuryStatus == null)
        {
            return true;
        }
        if (!ClientProgress.Instance.IsConnected && LastTreasuryStatus == null)
        {
            OnTreasuryRequested();
        }
        return false;
    }
    
    /// <summary>
    /// метод для открытия сундука
    /// </summary>
    /// <param name="slot"></param>
    /// <param name="fastOpening"></param>
    /// <param name="openingPriceCoins"></param>
    public void OpenChest(int slot, bool fastOpening, int openingPriceCoins = 0)
    {
        if (this.IsLastOperationInProgress)
        {
            return;
        }
        lastPurchasePrice = openingPriceCoins;
        if (fastOpening && lastPurchasePrice > 0)
        {
            Local.PlayerProgress.Instance.Gold -= lastPurchasePrice;
            Local.PlayerProgress.Instance.Save();
        }
        WaitResponse();
        ClientProgress.Instance.TreasuryOpenChest(slot, fastOpening);
    }

    /// <summary>
    /// Разблокировка ячейки
    /// </summary>
    public void UnlockSlot()
    {
        if (this.IsLastOperationInProgress)
        {
            return;
        }
        if (LastTreasuryStatus != null && LastTreasuryStatus.Chests != null && LastTreasuryStatus.Chests.Length > 2)
        {
            Debug.LogWarning("Treasury slots count > 2. Skip unlock slot.");
            return;
        }
        WaitResponse();
        ClientProgress.Instance.TreasurySlotUnlock(() =>
            this.IsLastOperationInProgress = false);
    }

    public void WaitForChest()
    {
        if (this.IsLastOperationInProgress)
        {
            return;
        }

        WaitResponse();
    }

    /// <summary>
    /// Сброс (уничтожение) указанного сундука
    /// </summary>
    /// <param name="slot">Индекс сундука</param>
    public void DropChest(int slot)
    {
        ClientProgress.Instance.TreasuryDropChest(slot);
        if (LastTreasuryStatus != null)
        {
            if (slot >= 0 && slot < LastTreasuryStatus.Chests.Length)
            {
                LastTreasuryStatus.Chests[slot] = null;
                this.isFullTreasuryWarningAlreadyShowed = false;
            }
            else
            {
                // new Treasury instance without the extra chest
                LastTreasuryStatus = new Treasury(LastTreasuryStatus.Chests, null);
            }

            this.OnTreasuryUpdated(LastTreasuryStatus);
        }
    }

    /// <summary>
    /// получить сундук в PvE
    /// </summary>
    /// <param name="treasureChest"></param>
    public void TakeChestInPvE(TreasureChestSettings treasureChest)
    {
        ClientProgress.Instance.RequestTreasureChest(treasureChest.Id);
        this.IsPvEChestResultReceived = false;
    }

    public void DropAdditionalChest()
    {        
        DropChest(-1);        
    }
    
    /// <summary>
    /// Метод вызывается при получении состояния сундуков
    /// </summary>
    /// <param name="newTreasury"></param>
    public void NewTreasuryStatusReceived(Treasury newTreasury)
    {
        LastTreasuryStatus = newTreasury;
        isCacheValid = true;

        if (newTreasury != null)
        {
            isHasLockedSlots = (newTreasury.Chests.Length < 3);
        }

        this.OnTreasuryUpdated(LastTreasuryStatus);
    }

    
    /// <summary>
    /// Метод вызывается при получении состояния сундука.
    /// </summary>
    /// <param name="chest">Состояние сундука</param>
    public void NewChestStatusReceived(TreasureChest chest)
    {
        IsLastOperationInProgress = false;
        InvalidateTreasuryCache();

        if (chest.Slot < 0)
        {
            OnAdditionalChestReceived(chest);
        }
        else
        {
            OnChestReceived(chest);            
        }
        
        var settings = GetChestSettings(chest.ChestId);

        if (settings != null && chest.State == TreasureChest.StateType.Opened)
        {
            GameAnalyticsTracker.OpenChest(settings, IsChestOpenedImmediately(chest), chest.Slot);
        }
    }

    /// <summary>
    /// была ли получена награда за PvE 
    /// </summary>
    /// <param name="message"></param>
    public void NewChestAdded(TreasureAddedChest message)
    {
        Debug.Log("NewChestAdded");
        if (message.Result == TreasureAddedChest.ResultType.NotEnoughSlots)
        {
            LastLostTreasuryChest = GetChestSettings(message.ChestId);            
        }
        IsPvEChestResultReceived = true;
        IsLastOperationInProgress = false;

        GameAnalyticsTracker.ObtainedChest(GetChestSettings(message.ChestId));
    }

    /// <summary>
    /// Проверяет был ли сундук открыт сразу
    /// </summary>
    public bool IsChestOpenedImmediately(TreasureChest chest)
    {
        if (chest != null)
        {
            if (chest.Timer != Int64.MaxValue)
            {
                var openingDate = GameCore.ConvertServerTimeToDateTime(chest.Timer);
                return (openingDate > GameCore.CurrentTimeUtc);
            }
            return true;
        }
        return false;
    }
    
    
    /// <summary>
    /// Есть ли в хранилище хоть одна свободная ячейка
    /// </summary>
    public void CheckSlotsBeforeBattle(Action<bool> onUserAction, bool isPvp = true)
    {
        if (onUserAction == null)
        {
            return;
        }
        if (HasEmptySlots())
        {
            onUserAction(true);
        }
        else
        {
            if (isPvp)
            {
                if (isHasLockedSlots)
                {
                    TreasuryFullWarningWithBuySlot wnd = (TreasuryFullWarningWithBuySlot)Instantiate(
                        WindowPrefabs.Instance.fullTreasuryWarningWithSlotBuy);
                    wnd.Cancel += () => onUserAction(false);
                    wnd.Confirm += () => onUserAction(true);
                    wnd.Show(PlayerSettings.Instance.TreasurySlotProductId, () => onUserAction(false));
                }
                else
                {
                    UniversalConfirmDialog wnd = (UniversalConfirmDialog) Instantiate(
                        WindowPrefabs.Instance.universalConfirmWindowPrefab);
                    wnd.Cancel += () => onUserAction(false);
                    wnd.Confirm += () => onUserAction(true);
                    wnd.ShowFullTreasuryWarning(chestIconLegendaryBottom, chestIconLegendaryTop);
                }
            }
            else
            {
                TreasureChestWarningWindow treasureChestWarning =
                    (TreasureChestWarningWindow)
                        Instantiate(WindowPrefabs.Instance.treasureChestWarning);
                treasureChestWarning.Cancel += () => onUserAction(false);
                treasureChestWarning.Confirm += () => onUserAction(true);
                treasureChestWarning.SetUpNoSlotForChestInNextBattle(chestIconLegendaryTop,
                    chestIconLegendaryBottom);
            }
            isFullTreasuryWarningAlreadyShowed = true;
        }
    }

    public bool HasEmptySlots()
    {
        if (LastTreasuryStatus != null && LastTreasuryStatus.Chests != null)
        {
            if (LastTreasuryStatus.Chests.Any(i=>i == null))
            {
                return true;
            }
        }
        else
        {
            return true;
        }
        return false;
    }

    protected override void Awake ()
    {
        base.Awake();
        ClientProgress.Instance.Subscribe (OnConnectionChanged);
        ClientProgress.Instance.SubscribeToInitialConnectionFailed(OnConnectionFailed);
        LocalNotificationsController.Instance.OnSheduleNotifications += () => 
        {
            LinkedList<NotificationInfo> notifications = new LinkedList<NotificationInfo>();

            if(LastTreasuryStatus != null)
            {
                foreach (var chest in LastTreasuryStatus.Chests)
                {
                    if (chest != null && chest.Timer != Int64.MaxValue)
                    {
                        TreasureChestSettings chestSettings = GetChestSettings(chest.Id);
                        if (chestSettings != null)
                        {
                            DateTime openingDate = GameCore.ConvertServerTimeToDateTime(chest.Timer);
                            var timeInteral = openingDate - GameCore.CurrentTimeUtc;
                            int openingSeconds = (int)timeInteral.TotalSeconds;
                            if (openingSeconds > 0)
                            {
                                string notificationHeader = Localization.Localizer.Instance.Localize("chest_msg_push_title");
                                string notificationDescription = Localization.Localizer.Instance.Localize(chestSettings.NotificationMessage);
                                notifications.AddLast(new NotificationInfo(notificationHeader, notificationDescription, openingSeconds));
                                Debug.Log("Added treasury push notification #" + (notifications.Count - 1) + ": " + notificationHeader + "/" + notificationDescription + "/" + PortalScreen.GetDelayForUserNotificationInSeconds);
                            }
                        }
                    }
                }
            }
            return notifications;
        };
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        ClientProgress.Instance.Unsubscribe(OnConnectionChanged);
        ClientProgress.Instance.UnsubscribeFromInitialConnectionFailed(OnConnectionFailed);
    }
    
    private void OnConnectionFailed()
    {
        OnConnectionChanged(false);
    }

    private void OnConnectionChanged(bool isConnected)
    {
        if (!isConnected)
        {
            if (!ClientProgress.Instance.IsLastConnectionSuccess
                || ClientProgress.Instance.IsLastConnectionAborted)
            {
                if (IsLastOperationInProgress)
                {
                    if (lastPurchasePrice > 0)
                    {
                        Local.PlayerProgress.Instance.Gold += lastPurchasePrice;
                        Local.PlayerProgress.Instance.Save();
                        lastPurchasePrice = 0;
                    }
                }
                IsLastOperationInProgress = false;
                IsTreasuryRequestInProgress = false;
                InvalidateTreasuryCache();
                NewTreasuryStatusReceived(null);
            }
        }
    }

    private void WaitResponse()
    {
        StartCoroutine(WaitResponseWindow());
    }

    IEnumerator WaitResponseWindow()
    {
        IsLastOperationInProgress = true;
        WaitingForConnectionWindow waitWindow =
            (WaitingForConnectionWindow)
                Instantiate(WindowPrefabs.Instance.waitingForConnectionWindow);
        waitWindow.SystemButtonCloseAllow = false;
        waitWindow.BlockGui(true);
        waitWindow.SetEnabledExitButton(false);
        waitWindow.AutoEnableExitButtonTimer = 10.0f;
        while (IsLastOperationInProgress)
        {
            yield return null;
        }
        StartCoroutine(CloseWaitWindow(waitWindow));
        InvalidateTreasuryCache();
        RequestTreasuryStatus();
    }

    IEnumerator CloseWaitWindow(WaitingForConnectionWindow waitWindow)
    {
        if (waitWindow == null)
        {
            yield break; // destroyed window by game restart
        }
        while (true)
        {
            if (BaseWindow.TopWindow() is WaitingForConnectionWindow)
            {
                break;
            }
            if (BaseWindow.AllWindows.Count <= 0)
            {
                yield break;
            }
            yield return null;
        }
        waitWindow.BlockGui(false);
        waitWindow.SetEnabledExitButton(true);
        waitWindow.Close();
    }
}
