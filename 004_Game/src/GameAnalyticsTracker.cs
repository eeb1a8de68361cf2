/*
 * Builds analytics events for gameplay, economy and monetisation actions and sends each with
 * Track, plus a separate Adjust SDK path for attribution events. Many events carry a running
 * "number" kept in PlayerPrefs under a per-event key. AddIncreasedNumber reads, increments and
 * stores that counter before the event is tracked, so numbering starts at 1 and survives restarts.
 * StartGame is meant to run once per launch: it bumps the launch counter, stores the first-start
 * date that AddDaysInGame later reads, and sets TotalSessionsCount, which purchase events report
 * as sessionNumber. The Add* helpers are extension methods that return the event, so they can be
 * nested around a constructor call.
 */
using com.adjust.sdk;
using Game.Common;
using Game.Settings;
using HAPClient;
using HAPClient.Progress;
using InApps;
using Local;
using OnePF;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


/// <summary>
/// Для отправки событий в аналитику.
/// Должен быть досупен из любого места для любой сцены и компонента, поэтому все события суём сюда...
/// </summary>
 public static class GameAnalyticsTracker
{
    /// <summary>
    /// PlayerPrefs key holding the UTC time of the first recorded launch as text; StartGame writes
    /// it only once and AddDaysInGame parses it back.
    /// </summary>
    private const string PREFS_FIRST_GAME_START_DATE = "anFrstGmStrtDate";

    /// <summary>
    /// Local-time hour (0–23) reported as "time" in session events.
    /// </summary>
    static int HourOfDay
    {
        get
        {
            return DateTime.Now.Hour;
        }
    }

    /// <summary>
    /// UTC hour (0–23), sent next to the local hour so sessions can be compared across time zones.
    /// </summary>
    static int HourOfDayUTC
    {
        get
        {
            return DateTime.UtcNow.Hour;
        }
    }

    public static SkuDetails details;

    /// <summary>
    /// Вход при помощи соц.сетей
    /// </summary>
    /// <param name="status"></param>
    /// <param name="timeFromGameStart">Разница по времени от старта игры до момента входа</param>
    public static void SocialLogin(SocialLoginStatus status, float timeFromGameStart)
    {
        // Status goes out as the enum's integer (Success 0, Fail 1), and time is the float passed
        // in by the caller.
        var e = new Analytics.AnalyticsEventInfo("SocialLogin")
            .AddValue("status", (int)status)
            .AddValue("time", timeFromGameStart);

        e.Track();
    }

    /// <summary>
    /// Called once per launch. It closes the previous session in analytics, opens a new numbered
    /// one and records first-launch data.
    /// </summary>
    public static void StartGame()
    {
        // Read before the increment, so startCount is the number of earlier launches and
        // startedSetsCount is one more; on the third launch they are 2 and 3.
        var startCount = GetTotalCounterForKey("anCtrStart");
        var startedSetsCount = IncreaseTotalCounterForKey("anCtrStart");
        var startedGameHour = HourOfDay;
        var startedGameHourUTC = HourOfDayUTC;

        // Считаем сколько сетов у игрока на каждом этапе полноты (кроме сетов в которых нет ещё ни одного героя)
        var byFullnessSetsCount = new int[4];
        // The set-fullness tally only reads progress and settings. Any exception there is logged
        // and swallowed so the session events below are still sent.
        try
        {
            // A set removes duplicates, so a hero owned both in the squad and the collection
            // counts once per set.
            var squadHeroIdSet = new HashSet<int>();
            foreach (var h in PlayerProgress.Instance.HeroesInSquadAndCollection)
            {
                if (h != null)
                {
                    squadHeroIdSet.Add(h.Settings.Id);
                }
            }
            foreach (var s in SetOfHeroesSettings.AllInstances)
            {
                var heroesIn = 0;
                foreach (var hId in s.Heroes)
                {
                    if (squadHeroIdSet.Contains(hId))
                    {
                        heroesIn++;
                    }
                }
                // Sets with 1 to 4 owned heroes land in slots 0 to 3; a set with 2 owned heroes
                // increments slot 1. Sets with none, or with more than four, are not counted.
                if (heroesIn > 0 && heroesIn <= byFullnessSetsCount.Length)
                {
                    byFullnessSetsCount[heroesIn - 1]++;
                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogErrorF("StartGame compute sets stats error: {0}", ex);
        }

        // The end of the previous session is reported at the next launch, numbered with the
        // previous count. On the very first launch startCount is 0 and nothing is sent.
        if (startCount > 0)
        {
            var end = new Analytics.AnalyticsEventInfo("EndSession")
                .AddValue("number", startCount);
            end.Track();
        }
        // startedSetsCount is 1 only on the first launch, so the first-session event and
        // FirstDateTime are set just then.
        if (startedSetsCount < 2)
        {
            var first = new Analytics.AnalyticsEventInfo("StartFirstSession")
                .AddValue("time", startedGameHour);
            first.Track();

            PlayerProgress.Instance.FirstDateTime = DateTime.UtcNow;
        }
        // Written only if absent, so the stored date stays the earliest launch. The string uses
        // the current culture's DateTime format, which AddDaysInGame parses back with TryParse.
        if (!UnityEngine.PlayerPrefs.HasKey(PREFS_FIRST_GAME_START_DATE))
        {
            UnityEngine.PlayerPrefs.SetString(PREFS_FIRST_GAME_START_DATE, DateTime.UtcNow.ToString());
        }
        var secondStart = new Analytics.AnalyticsEventInfo("StartSession")
            .AddValue("number", startedSetsCount)
            .AddValue("time", startedGameHour)
            .AddValue("UTCtime", startedGameHourUTC);
        secondStart.Track();

        Debug.Log("[DEBUG]:GameAnalyticsTracker::StartGame - StartSession number = " + startedSetsCount);
        Debug.Log("[DEBUG]:GameAnalyticsTracker::StartGame - StartSession hourOfDay = " + startedGameHour);
        // Until StartGame runs, the static session count is 0, and purchase events would report
        // that as sessionNumber.
        TotalSessionsCount = startedSetsCount;
       
    }
    
    /// <summary>
    /// A member's position gives its integer index, which is sent as status and forms its
    /// PlayerPrefs flag key, while its name is the event name. Inserting or reordering members
    /// changes which stored flag each step uses.
    /// </summary>
    public enum TutorialSteps
    {
        TutorialStep = 0,
        TutorialStep1,
        TutorialStep2,
        TutorialStep3,
        TutorialStep4,
        TutorialStep5,
        TutorialStep6,
        TutorialStep7,
        TutorialStep1new,
        TutorialStep2new,
        TutorialStep3new,
        TutorialStep4new,
        TutorialStep5new,
        TutorialStep6new,
        TutorialStep8,
        TutorialStep9,
        TutorialStep10,
        TutorialStep11,
        TutorialStep12,
        TutorialStep13,
        TutorialStep14,
        TutorialStep15,
        TutorialStep16,
        TutorialStep17,
        TutorialStep18,
        TutorialStep19,
        TutorialStep20,
        TutorialStep21,
        TutorialStep22,
        TutorialStep23,
        TutorialStep24,
        TutorialStep25,
        TutorialStep26,
        TutorialStep27,
        TutorialStep28,
        TutorialStep29,
        TutorialStep30,
        TutorialStep31,
    }

    /// <summary>
    /// Sends each tutorial step at most once per device: a flag keyed by the step's integer value
    /// is checked and then set.
    /// </summary>
    public static void TutorialStep(TutorialSteps step)
    {
        var stepIndex = (int)step;
        var prefsKey = "anTutrlStpAlrdSnt_" + stepIndex;
        var analyticsEvent = step.ToString();
        if (UnityEngine.PlayerPrefs.GetInt(prefsKey, 0) < 1)
        {
            new Analytics.AnalyticsEventInfo(analyticsEvent)
                .AddValue("status", stepIndex)
            .Track();

            // The flag is set and saved right away so a crash or kill after this point does not
            // cause the step to be sent again on the next run.
            UnityEngine.PlayerPrefs.SetInt(prefsKey, 1);
            UnityEngine.PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Старт боя в сюжетной кампании
    /// </summary>
    public static void StartBattlePvE(int battleNumber, int starsAlreadyDone)
    {
        // The internet field reflects whether the client's last server connection succeeded at the
        // moment the battle starts.
        new Analytics.AnalyticsEventInfo("StartPveBattle")
            .AddValue("number", battleNumber)
            .AddValue("status", starsAlreadyDone)
            .AddValue("internet", ClientProgress.Instance.IsLastConnectionSuccess)
            .Track();
    }

    /// <summary>
    /// Конец боя в сюжетной кампании
    /// </summary>
    public static void EndBattlePvE(int battleNumber, int starsDoneInBattle)
    {
        var e = new Analytics.AnalyticsEventInfo("EndPveBattle")
            .AddValue("number", battleNumber)
            .AddValue("status", starsDoneInBattle);

        e.Track();
    }

    /// <summary>
    /// Обновление общего количества получённых звёзд в сюжетной кампании
    /// <param name="newTotalStarsCount">Новый общий счётчик звёзд в сюжетной кампании</param>
    /// </summary>
    public static void ChangeAmountStarsPvE(int newTotalStarsCount)
    {
        new Analytics.AnalyticsEventInfo("ChangeAmountPveStars")
            .AddValue("number", newTotalStarsCount)
            .Track();
    }

    /// <summary>
    /// Обновление общего количества пройденных боёв в сюжетной кампании
    /// <param name="newTotalCompletedBattles">Новое общее количество сыгранных боёв в Pve</param>
    /// </summary>
    public static void ChangeAmountCompletedBattlesPvE(int newTotalCompletedBattles)
    {
        // Besides the event, the total is kept under "anCtrTotalPvEBtls". OpenAreaPvE,
        // InAppPurchase and SoftPurchase read it back as the PvE battle count, defaulting to 0 if
        // it was never set.
        new Analytics.AnalyticsEventInfo("ChangeAmountPveEndBattles")
            .AddValue("number", newTotalCompletedBattles)
            .Track();

        PlayerPrefs.SetInt("anCtrTotalPvEBtls", newTotalCompletedBattles);
    }

    /// <summary>
    /// Был открыт кусок сюжетной кампании (новый регион)
    /// <param name="mapIndex">Номер региона</param>
    /// <param name="inApp">Открытие за внутриигровые покупки (если да, то в status отправим 1)</param>
    /// </summary>
    public static void OpenAreaPvE(int mapIndex, bool inApp)
    {
        // status is 1 when the region was opened by an in-app purchase and 0 otherwise, and rank
        // is the player's current Grade.
        new Analytics.AnalyticsEventInfo("OpenMap")
            .AddValue("number", mapIndex)
            .AddValue("rank", PlayerProgress.Instance.Grade)
            .AddValue("status", inApp ? 1 : 0)
            .AddValue("battlesWin", PlayerPrefs.GetInt("anCtrTotalPvEBtls", 0))
            .Track();
    }

    /// <summary>
    /// Эволюция героя.
    /// </summary>
    public static void EvolveHero(int heroId, int evolvedHeroId)
    {
        // number comes from the persisted "anCtrEvolveHero" counter. The hero found by
        // evolvedHeroId supplies previousRarity as its rarity index minus one; if the player has
        // no such hero, the field is left out.
        var e = AddIncreasedNumber(new Analytics.AnalyticsEventInfo("EvolveHero"), "anCtrEvolveHero")
            .AddValue("id", heroId);
        var prevHero = PlayerProgress.Instance.GetPlayersHeroById(evolvedHeroId);
        if (prevHero != null)
        {
            e.AddValue("previousRarity", UI.Rarity.GetRarityIndex(prevHero.Settings.Rarity) - 1);
        }
        e.Track();
    }

    /// <summary>
    /// Был получен новый герой (или очередной русульт, если не первый раз).
    /// heroId - полученный герой
    /// currentId - текущая версия этого героя у игрока
    /// </summary>
    public static void ObtainedNewHero(int heroId, Rarity rarity, ObtainPlace obtainPlace, int eventId = 0)
    {
        // The hero is resolved to the player's current rarity version. If the player owns it,
        // currentRarity and repeat come from that hero, and repeat is its soul count plus one;
        // otherwise repeat is 1 and rarity comes from the argument.
        var currentHeroId = PlayerProgress.Instance.GetCurrentRarityHeroId(heroId);
        var currentHero = PlayerProgress.Instance.GetPlayersHeroById(currentHeroId);

        var currentRarity = UI.Rarity.GetRarityIndex(rarity);
        var repeat = 1;
        if (currentHero != null)
        {
            currentRarity = UI.Rarity.GetRarityIndex(currentHero.Settings.Rarity);
            repeat = currentHero.CurrentSoulCount + 1;
        }

        // type is the eventId for Event rewards and 10 plus the place value otherwise, so a Shop
        // hero gives 11 and a Portal hero gives 13.
        AddIncreasedNumber(new Analytics.AnalyticsEventInfo("ObtainedNewHero"), "anCtrNewHero")
            .AddValue("id", heroId)
            .AddValue("currentId", currentHeroId)
            .AddValue("repeat", repeat)
            .AddValue("currentRarity", currentRarity)
            .AddValue("type", obtainPlace == ObtainPlace.Event ? eventId : 10 + (int)obtainPlace)
            .Track();
        
        // В трекинге только события полученные для нужных нам сетов
        if (obtainPlace == ObtainPlace.Shop)
        {
            // Ids of every owned hero, from squad and collection, are used to measure how complete
            // the hero's set is.
            var squadHeroIdSet = new HashSet<int>();
            foreach (var h in PlayerProgress.Instance.HeroesInSquadAndCollection)
            {
                if (h != null)
                {
                    squadHeroIdSet.Add(h.Settings.Id);
                }
            }

            bool found = false;
            int heroesCount = 0;
            // The loop stops at the first set containing heroId. Both counters are reset per set,
            // so after the break heroesCount belongs to that set only, and found stays false if no
            // set contains the hero.
            foreach (var setInfo in PlayerProgress.Instance.SetsOfHeroes)
            {
                found = false;
                heroesCount = 0;
                foreach (var setHeroId in setInfo.Heroes)
                {
                    if (squadHeroIdSet.Contains(setHeroId))
                    {
                        heroesCount++;
                    }
                    if (setHeroId == heroId)
                    {
                        found = true;
                    }
                }
                if (found)
                {
                    break;
                }
            }

            if (found)
            {
                // An owned copy of this hero is subtracted, so setStatus counts the other owned
                // members; in a set of four where the player owns three including this hero,
                // setStatus is 2.
                if (squadHeroIdSet.Contains(heroId))
                {
                    heroesCount--;
                }
                new Analytics.AnalyticsEventInfo("BuyHero")
                    .AddValue("id", heroId)
                    .AddValue("setStatus", heroesCount)
                    .AddValue("currentId", currentHeroId)
                    .AddValue("repeat", repeat)
                    .AddValue("currentRarity", currentRarity)
                    .Track();
            }
        }
    }

    /// <summary>
    /// Набор героев полностью собран
    /// </summary>
    public static void ObtainedHeroSet(int heroesSetId)
    {
        new Analytics.AnalyticsEventInfo("ObtainedHeroesSet")
            .AddValue("id", heroesSetId)
            .Track();
    }

	/// <summary>
	/// Герой получил новый уровень (прокачка)
	/// </summary>
	public static void ObtainedHeroLevel(int heroId, int newLevel, ObtainType obtainType)
	{
		// type is the ObtainType value plus 20: Bought 21, Earned 22, Second 23, InApp 24.
		new Analytics.AnalyticsEventInfo("ObtainedHeroLvl")
			.AddValue("id", heroId)
			.AddValue("level", newLevel)
			.AddValue("type", (int)obtainType + 20)
			.Track();
	}

	public static void OpenPartySlot(ObtainType obtainType, int gems)
	{
		// Counter-numbered; type is the ObtainType plus 30 (Bought gives 31) and Gems is the
		// amount passed in.
		AddIncreasedNumber(new Analytics.AnalyticsEventInfo("OpenPartySlot"), "anCtrOpenPartySlot")
            .AddValue("type", (int)obtainType + 30)
            .AddValue("Gems", gems)
			.Track();
	}

	/// <summary>
	/// Был активирован портал (полученные предметы и герои)
	/// </summary>
	public static void ActivatePortal(int[] itemsIds, int[] heroesIds, bool isFreeActivation)
	{
        // Items and heroes get 1-based field names (item_1_id, item_2_id…, hero_1_id…), and null
        // or empty arrays add no fields. activation is 0 for a free activation and 1 for a paid
        // one.
        var e = AddIncreasedNumber(new Analytics.AnalyticsEventInfo("ActivatePortal"), "anCtrActivatePortal");
        
        if (itemsIds != null && itemsIds.Length > 0)
        {
            var fieldNamePattern = "item_{0}_id";
            for (int i = 0; i < itemsIds.Length; i++)
            {
                var id = itemsIds[i];
                e.AddValue(string.Format(fieldNamePattern, i + 1), id);
            }
        }

        if (heroesIds != null && heroesIds.Length > 0)
        {
            var fieldNamePattern = "hero_{0}_id";
            for (int i = 0; i < heroesIds.Length; i++)
            {
                var id = heroesIds[i];
                e.AddValue(string.Format(fieldNamePattern, i + 1), id);
            }
        }

        e.AddValue("activation", isFreeActivation ? 0 : 1);
        e.Track();
	}
    
    /// <summary>
    /// Session number shown in purchase events; it is 0 until StartGame assigns the persisted
    /// launch count.
    /// </summary>
    static int TotalSessionsCount = 0;

    /// <summary>
    /// Был осуществлён переход по событию на экран рейтинга
    /// </summary>
    public static void OpenEventRatingScreen(int eventId)
    {
        if (eventId > 0)
        {
            // Each event id has its own counter key, so the number is how many times this
            // particular event's rating screen was opened. Ids of 0 or below send nothing.
            var ratingNumber = IncreaseTotalCounterForKey("anCtrOpnEvntRtng_" + eventId);
            
            var analyticsEvent = new Analytics.AnalyticsEventInfo("OpenRatingScreen")
                .AddValue("id", eventId);

            analyticsEvent.AddValue("number", ratingNumber);

            analyticsEvent.Track();
        }
    }
    
    /// <summary>
    /// Был осуществлён переход на текущее событие (event/tournamen/season) на экран самого события.
    /// </summary>
    public static void OpenEventScreen(int eventId)
    {
        if (eventId > 0)
        {
            var analyticsEvent = new Analytics.AnalyticsEventInfo("OpenEventScreen")
                .AddValue("id", eventId);

            // As with the rating screen, the counter key includes the eventId, so opens are
            // numbered separately per event.
            AddIncreasedNumber(analyticsEvent, "anCtrOpnEvnt_" + eventId);

            analyticsEvent.Track();
        }
    }

    /// <summary>
    /// Поиск противника на арене
    /// </summary>
    /// <param name="fromEventButton">Переход с кнопки события event/tournamen/season</param>
    public static void SearchArenaOpponent(bool fromEventButton)
    {
        // status is 1 when the search started from an event button and 0 otherwise.
        AddIncreasedNumber(new Analytics.AnalyticsEventInfo("SearchArenaOpponent"), "anCtrSrchArena")
            .AddValue("status", fromEventButton ? 1 : 0)
            .Track();
    }

    /// <summary>
    /// Найден противник на арене (игрок или бот).
    /// </summary>
    public static void FoundArenaOpponent(bool isBot)
    {
        // Counter-numbered under "anCtrFndArena", with opponent set to 1 for a bot and 0 for a
        // real player.
        AddOpponentType(AddIncreasedNumber(new Analytics.AnalyticsEventInfo("FoundArenaOpponent"), "anCtrFndArena"), isBot).Track();
    }

    /// <summary>
    /// При поиске противника в арене, смена игрока на нового в очереди поиска
    /// </summary>
    public static void ChangeArenaOpponent(PlayerProgress enemyProgress, bool isBot)
    {
        // Same shape as FoundArenaOpponent but with its own counter, so every opponent swap during
        // a search is numbered.
        AddOpponentType(AddIncreasedNumber(new Analytics.AnalyticsEventInfo("ChangeArenaOpponent"), "anCtrChngArena"), isBot).Track();
    }

    /// <summary>
    /// Старт боя в арене
    /// </summary>
    public static void StartBattleArena(bool isBot, bool fromEventButton)
    {
        // Innermost first: the counter number, then the player's squad as hero_N_id fields, then
        // the opponent type, then the event-button status.
        AddOpponentType(AddPlayerSquad(AddIncreasedNumber(new Analytics.AnalyticsEventInfo("StartArenaBattle"), "anCtrArenaBattle"), PlayerProgress.Instance), isBot)
            .AddValue("status", fromEventButton ? 1 : 0)
            .Track();
    }

    /// <summary>
    /// Конец боя в арене
    /// </summary>
    public static void EndBattleArena(bool isWinBattle, bool isBot)
    {
        AddOpponentType(new Analytics.AnalyticsEventInfo("EndArenaBattle")
            .AddValue("result", isWinBattle ? 1 : 0), isBot)
            .Track();
    }

    /// <summary>
    /// Старт боя в event/tournamen/season
    /// </summary>
    public static void StartEventBattle(int eventId)
    {
        AddIncreasedNumber(new Analytics.AnalyticsEventInfo("StartEventBattle").AddValue("ID", eventId), "anCtrEventBattle")
            .Track();
    }

    /// <summary>
    /// Конец боя в event/tournamen/season
    /// </summary>
    public static void EndEventBattle(int eventId, bool isWinBattle, int points)
    {
        // rank is GradesCollected plus one, so a player with no collected grades reports rank 1.
        new Analytics.AnalyticsEventInfo("EndEventBattle")
            .AddValue("ID", eventId)
            .AddValue("result", isWinBattle ? 1 : 0)
            .AddValue("points", points)
            .AddValue("rank", PlayerProgress.Instance.GradesCollected + 1)
            .Track();
    }
	
	/// <summary>
	/// Было выполнено изменение имени игрока
	/// </summary>
	public static void ChangeName()
	{
		AddIncreasedNumber(new Analytics.AnalyticsEventInfo("ChangeName"), "anCtrChngName")
		    .Track();
	}

    public static void ObtainedNewItem(int itemId, GameAnalyticsTracker.ObtainPlace obtainPlace, int eventId = 0)
    {
        // type is the eventId for Event rewards and 40 plus the place value otherwise (a PvE item
        // gives 42). amount is the inventory-fill bucket from AddItemsAmount.
        AddItemsAmount(AddIncreasedNumber(new Analytics.AnalyticsEventInfo("ObtainedNewItem"), "anCtrNewItem")
            .AddValue("id", itemId)
            .AddValue("type", obtainPlace == ObtainPlace.Event ? eventId : 40 + (int)obtainPlace))
            .Track();
    }

    /// <summary>
    /// Пользователь продал вещь (снаряжение).
    /// <param name="goldBeforeSale">Сколько голды пользователь имел до продажи</param>
    /// </summary>
    public static void SaleItem(int itemId, int goldBeforeSale)
    {
        // The inventory bucket goes under "amount", and gold is the balance before the sale as
        // given by the caller.
        AddItemsAmount(AddIncreasedNumber(new Analytics.AnalyticsEventInfo("SaleItem"), "anCtrSaleItem")
            .AddValue("id", itemId), "amount")
            .AddValue("gold", goldBeforeSale)
            .Track();
    }

    /// <summary>
    /// Пользователь переперсонифицировал (reforge) предмет
    /// </summary>
    public static void ReforgeItem(int itemId, bool byCoins)
    {
        // Поле type в событии: 0 - за алмазы, 1 - за монеты
        AddIncreasedNumber(new Analytics.AnalyticsEventInfo("ReforgeItem"), "anCtrReforge")
            .AddValue("id", itemId)
            .AddValue("type", byCoins ? 1 : 0)
            .Track();
    }

    /// <summary>
    /// Пользователь совершил внутриигровую покупку
    /// </summary>
	/// <param name="productId">ID покупки (product_normal1 и т.п.)</param>
	/// <param name="playerHardValutaBeforePurchase">Баланс игрока в жёсткой валюте (gems) до текущей покупки</param>
    /// <param name="inAppStatus">Статус покупки</param>
    public static void InAppPurchase(string productId, int playerHardValutaBeforePurchase, GameAnalyticsTracker.InAppStatus inAppStatus, string orderId, string token = null)
    {
        // advBattles comes from the PvE total stored by ChangeAmountCompletedBattlesPvE, and
        // arenaBattles comes from the progress PvP count.
        var advCount = PlayerPrefs.GetInt("anCtrTotalPvEBtls", 0);
        var arenaCount = PlayerProgress.Instance.PvpCount;
        var eventName = "InApp";
        // A null or empty orderId marks the purchase as a test, and the event name becomes
        // "InAppTest".
        if (String.IsNullOrEmpty(orderId))
            eventName += "Test";

        // The price is parsed from the store's price string with the current culture. A value that
        // does not parse throws FormatException, and no event is tracked.
        var skuDetail = Store.GetSkuDetails(productId);
        var currencyCode = skuDetail.CurrencyCode;
        var price = Double.Parse(skuDetail.PriceValue);

        // dayNumber is attached by the inner AddDaysInGame, and the remaining fields are appended
        // to its result.
        var inAppEvent = AddDaysInGame(new Analytics.AnalyticsEventInfo(eventName)
            .AddValue("productID", productId)
            .AddValue("gems", playerHardValutaBeforePurchase)
            .AddValue("status", (int)inAppStatus)
            .AddValue("rank", PlayerProgress.Instance.GradesCollected + 1)
            .AddValue("sessionNumber", TotalSessionsCount))
            .AddValue("advBattles", advCount)
            .AddValue("arenaBattles", arenaCount)
            .AddValue("price", (double)price)
            .AddValue("currencyCode", currencyCode)
            .AddValue("orderId", orderId);
        inAppEvent.Track();
    }

    /// <summary>
	/// Пользователь купил soft за реал
    /// </summary>
	/// <param name="priceValue"> Цена в реале</param>
    /// <param name="inAppStatus">Статус покупки</param>
    public static void SoftPurchase(int priceValue, GameAnalyticsTracker.InAppStatus inAppStatus)
    {
        // Same context fields as InAppPurchase, including days in game, session number and battle
        // counts, but under "BuyGold" with the caller-given price.
        var advCount = PlayerPrefs.GetInt("anCtrTotalPvEBtls", 0);
        var arenaCount = PlayerProgress.Instance.PvpCount;
        var eventName = "BuyGold";

        AddDaysInGame(new Analytics.AnalyticsEventInfo(eventName)
            .AddValue("price", priceValue)
            .AddValue("status", (int)inAppStatus)
            .AddValue("rank", PlayerProgress.Instance.GradesCollected + 1)
            .AddValue("sessionNumber", TotalSessionsCount))
            .AddValue("advBattles", advCount)
            .AddValue("arenaBattles", arenaCount).Track();
    }
    
    /// <summary>
    /// Пользователь просмотрел рекламу
    /// </summary>
	/// <param name="reward">Полученная награда за просмотр рекламы</param>
    /// <param name="watchStatus">Статус проигрывания</param>
    public static void WatchRewardAd(WatchAdReward reward, WatchAdStatus watchStatus)
    {
        // Each value is mapped explicitly to a code. A state not listed keeps place 0, the same
        // code as Hub, and the same default applies to unlisted rewards and statuses.
        int place = 0;
        int typeReward = 0;
        int status = 0;

        switch (StateManager.CurrentState)
        {
            case StateManager.State.Hub: place = 0; break;
            case StateManager.State.Map: place = 1; break;
            case StateManager.State.BattleReward: place = 2; break;
            case StateManager.State.BattleRewardPvP: place = 3; break;
            case StateManager.State.Event: place = 4; break;
            case StateManager.State.BattleRewardEventPvP: place = 5; break;
        }
        switch (reward)
        {
            case WatchAdReward.FreeLife: typeReward = 0; break;
            case WatchAdReward.FreeEventAttempt: typeReward = 1; break;
            case WatchAdReward.FreeReforge: typeReward = 2; break;
            case WatchAdReward.FreePortal: typeReward = 3; break;
        }
        switch (watchStatus)
        {
            case WatchAdStatus.Start: status = 0; break;
            case WatchAdStatus.Success: status = 1; break;
            case WatchAdStatus.Fail: status = 2; break;
        }

        AddDaysInGame(new Analytics.AnalyticsEventInfo("WatchAD").AddValue("type", typeReward))
            .AddValue("place", place)
            .AddValue("status", status)
            .Track();
    }

    /// <summary>
    /// Пользователь открыл дополнительные слоты для хранения предметов
    /// </summary>
    public static void OpenInventorySlots()
    {
        AddIncreasedNumber(new Analytics.AnalyticsEventInfo("OpenInventorySlots"), "anCtrNewInvSlot")
            .Track();
    }
    
    /// <summary>
    /// Пользователь получил новый ранг
    /// </summary>
    public static void ObtainedNewRank()
    {
        new Analytics.AnalyticsEventInfo("ObtainedNewRank")
            .AddValue("number", PlayerProgress.Instance.Grade)
            .Track();
    }

    /// <summary>
    /// Потребление золота
    /// </summary>
    public static void DecreaseMoneyPlayer(int decreaseCoinsDelta)
    {
        // number is the player's gold balance after the change, not the delta passed in.
        new Analytics.AnalyticsEventInfo("DecreaseMoneyPlayer")
            .AddValue("number", PlayerProgress.Instance.Gold)
            .Track();
    }

    /// <summary>
    /// Потребление алмаза
    /// </summary>
    public static void DecreaseGemsPlayer(int decreaseGemssDelta)
    {
        // number is the player's gem balance after the change.
        new Analytics.AnalyticsEventInfo("DecreaseGemsPlayer")
            .AddValue("number", PlayerProgress.Instance.Diamond)
            .Track();
    }

    /// <summary>
    /// Splits a reward into one ObtainedNewItem per item and one ObtainedNewHero per converted
    /// hero, so each bumps its own counter. A null reward or null lists send nothing.
    /// </summary>
    public static void ObtainGameRewardFromPlace(Local.Reward reward, GameAnalyticsTracker.ObtainPlace place, int eventId = 0)
    {
        if(reward != null)
        {
            if (reward.Items != null)
            {
                foreach (var item in reward.Items)
                {
                    GameAnalyticsTracker.ObtainedNewItem(item.Id, place, eventId);
                }
            }
            if (reward.HeroesConverted != null)
            {
                foreach (var h in reward.HeroesConverted)
                {
                    GameAnalyticsTracker.ObtainedNewHero(h.Id, h.Rarity, place, eventId);
                }
            }
        }
    }

    /// <summary>
    /// У героя в свойства появился предмет (или какой-либо предмет поменялся на другой)
    /// </summary>
    public static void ChangeHeroItem(int heroId, HeroItemSlot itemSlot)
    {
        // type is the slot's integer: Weapon 0, Armor 1, Special 2.
        new Analytics.AnalyticsEventInfo("ChangeHeroItem")
            .AddValue("ID", heroId)
            .AddValue("type", (int)itemSlot)
            .Track();
    }

    /// <summary>
    /// Был получен сундук на арене или в PvE
    /// </summary>
    public static void ObtainedChest(TreasureChestSettings chest)
    {
        // type is 0 when the chest was received on the PvP battle reward screen and 1 in any other
        // state. A null chest sends nothing.
        Debug.Log("ObtainedChest");
        if (chest == null)
        {
            return;
        }
        
        var type = StateManager.CurrentState == StateManager.State.BattleRewardPvP ? 0 : 1;

        Debug.Log("Event Track Prepare");
        AddIncreasedNumber(new Analytics.AnalyticsEventInfo("ObtainedChest"), "anCtrNewTrsrChst")
            .AddValue("rarity", RarityToInt(chest.Rarity))
            .AddValue("type", type)
            .Track();
    }

    /// <summary>
    /// Пользователь открыл сундук, slot - номер сундука в процессе открытия (если не на полке сундуков, а слева сверху, то -1).
    /// </summary>
    public static void OpenChest(TreasureChestSettings chest, bool isFastOpening, int slot)
    {
        // chestType is 1 for the out-of-shelf chest (slot below 0). The rarity is also copied into
        // exactly one path field: extra, gold or time. An Epic chest fast-opened from shelf slot 2
        // gives openType 1, chestType 0, rarity 2 and openTypeGoldRarity 2.
        if (chest == null)
        {
            return;
        }

        var rarity = RarityToInt(chest.Rarity);

        var e = AddIncreasedNumber(new Analytics.AnalyticsEventInfo("OpenChest"), "anCtrOpnTrsrChst")
            .AddValue("openType", isFastOpening ? 1 : 0)
            .AddValue("chestType", (slot < 0) ? 1 : 0)
            .AddValue("rarity", RarityToInt(chest.Rarity));

        if (slot < 0)
        {
            e.AddValue("openTypeExtraRarity", rarity);
        }
        else
        {
            if (isFastOpening)
            {
                e.AddValue("openTypeGoldRarity", rarity);
            }
            else
            {
                e.AddValue("openTypeTimeRarity", rarity);
            }
        }

        e.Track();
    }

    /// <summary>
    /// Пользователь получил по кнопке получения сундука особый сундук
    /// </summary>
    public static void GetExtraChest()
    {
        AddIncreasedNumber(new Analytics.AnalyticsEventInfo("GetExtraChest"), "anCtrExtrTrsrChst")
		    .Track();
    }

    /// <summary>
    /// The explicit values are the codes sent as type: Ad 0, Money 1.
    /// </summary>
    public enum RestorePVEAttemptType
    {
        Ad = 0, Money = 1
    }

    public static void RestoreAttemptEvent(RestorePVEAttemptType type)
    {
        new Analytics.AnalyticsEventInfo("RestoreAttemptEvent")
            .AddValue("type", (int)type)
            .Track();
    }

    /// <summary>
    /// Получение ачивки за прохождение локации
    /// </summary>
    public static void ObtainedAreaAchievement(Area area)
    {
        // location is the area's index as reported by AreaSystem, not an area id.
        var areaIndex = AreaSystem.Instance.GetIndex(area);

        new Analytics.AnalyticsEventInfo("ObtainedAchievement")
            .AddValue("location", areaIndex)
            .Track();
    }

    /// <summary>
    /// Получено уведомление о PvP и отказались сразу от него или от поиска бой
    /// </summary>
    /// <param name="isBot">Кому было предложено сразиться</param>
    public static void RefusedPVP(bool isBot)
    {
        // type is 1 when the PvP offer was against a bot and 0 for a real player.
        new Analytics.AnalyticsEventInfo("RefusedPvP")
            .AddValue("type", isBot ? 1 : 0)
            .Track();
    }
    
    /// <summary>
    /// The explicit values are sent as type: Reforge 0, Portal 1.
    /// </summary>
    public enum SkipAnimationType
    {
        Reforge = 0, Portal = 1
    }

    /// <summary>
    /// Пользователь нажал на кнопку пропуска анимации
    /// </summary>
    public static void SkipAnimation(SkipAnimationType type)
    {
        new Analytics.AnalyticsEventInfo("SkipAnimation")
            .AddValue("type", (int)type)
            .Track();
    }
    
    public static void CompletedArea10()
    {
        new Analytics.AnalyticsEventInfo("CompletedArea10")
            .Track();
    }

    /// <summary>
    /// The integer values drive the type offsets in hero and item events. Event (99) is never sent
    /// as such there, because the eventId takes its place.
    /// </summary>
    public enum ObtainPlace
    {
        Unknown = 0, Shop = 1, PvE = 2, Portal = 3, Treasury = 4, DailyBonus = 5,

        Event = 99,
    }

	/// <summary>
	/// Values run 0 to 4 in order and are sent with +20 or +30 offsets.
	/// </summary>
	public enum ObtainType
	{ Unknown = 0, Bought, Earned, Second, InApp }

    /// <summary>
    /// Sent as status: NewPurchase 0, ValidPurchase 1, InvalidPurchase 2.
    /// </summary>
    public enum InAppStatus
    {
        NewPurchase = 0, ValidPurchase, InvalidPurchase
    }

    public enum WatchAdReward
    {
        FreeLife = 0, FreeEventAttempt, FreeReforge, FreePortal
    }

    public enum WatchAdStatus
    {
        Start = 0, Success, Fail
    }

    public enum SocialLoginStatus
    {
        Success = 0, Fail
    }

    public enum HeroItemSlot
    {
        Weapon = 0, Armor, Special
    }



    /// <summary>
    /// Rarity values outside the four listed map to 0, the same as Common.
    /// </summary>
    static int RarityToInt(Rarity rarity)
    {
        switch (rarity)
        {
            case Rarity.Common: return 0;
            case Rarity.Rare: return 1;
            case Rarity.Epic: return 2;
            case Rarity.Legendary: return 3;
            default: return 0;
        }
    }

    static string CurrentDateString()
    {
        return DateTime.Now.ToString();
    }

    /// <summary>
    /// Adds hero_N_id for each squad slot that holds a hero, numbered by 1-based slot position, so
    /// empty slots leave gaps (hero_1_id, hero_3_id). keyPrefix is prepended to every field name.
    /// Any exception is swallowed, and the event keeps the fields added so far.
    /// </summary>
    static Analytics.AnalyticsEventInfo AddPlayerSquad(this Analytics.AnalyticsEventInfo e, PlayerProgress player, string keyPrefix = "")
    {
        try
        {
            if (player != null && player.Squad.Heroes != null)
            {
                var squad = player.Squad.Heroes;
                var fieldNamePattern = keyPrefix + "hero_{0}_id";
                for (int i = 0; i < squad.Length; i++)
                {
                    var p = squad[i];
                    if (p != null && p.Settings != null)
                    {
                        e.AddValue(string.Format(fieldNamePattern, i + 1), p.Settings.Id);
                    }
                }
            }
        }
        catch
        {

        }
        return e;
    }

    /// <summary>
    /// Item fields are numbered continuously across all squad heroes with a pre-increment, starting
    /// at item_1_id. Exceptions are swallowed like in AddPlayerSquad.
    /// </summary>
    static Analytics.AnalyticsEventInfo AddPlayerActiveItems(this Analytics.AnalyticsEventInfo e, PlayerProgress player)
    {
        try
        {
            if (player != null && player.Squad.Heroes != null)
            {
                var squad = player.Squad.Heroes;
                var fieldNamePattern = "item_{0}_id";
                int index = 0;
                foreach (var p in squad)
                {
                    if (p != null)
                    {
                        var itemsCount = p.GetItemsCount();
                        for (int j = 0, jCount = itemsCount; j < jCount; j++)
                        {
                            var item = p.GetItem(j);
                            if (item != null && item.Settings != null)
                            {
                                e.AddValue(string.Format(fieldNamePattern, ++index), item.Settings.Id);
                            }
                        }
                    }
                }
            }
        }
        catch
        {

        }
        return e;
    }

    /// <summary>
    /// opponent is 1 for a bot and 0 for a real player.
    /// </summary>
    static Analytics.AnalyticsEventInfo AddOpponentType(this Analytics.AnalyticsEventInfo e, bool isBot)
    {
        e.AddValue("opponent", isBot ? 1 : 0);
        return e;
    }

    /// <summary>
    /// dayNumber is the whole number of days since the stored first-start date; 3.7 days gives 3. A
    /// missing or unparsable date gives 0, and Math.Max turns a future date into 0 as well.
    /// </summary>
    static Analytics.AnalyticsEventInfo AddDaysInGame(this Analytics.AnalyticsEventInfo e)
    {
        DateTime startGameDate = DateTime.MinValue;
        var days = 0;
        if (DateTime.TryParse(UnityEngine.PlayerPrefs.GetString(PREFS_FIRST_GAME_START_DATE, string.Empty), out startGameDate))
        {
            days = Math.Max(0, (int)(DateTime.UtcNow - startGameDate).TotalDays);
        }
        e.AddValue("dayNumber", days);
        return e;
    }

    /// <summary>
    /// Counts occupied inventory slots and buckets them: 0–8 gives 1, 9–16 gives 2, 17–24 gives 3,
    /// 25 or more gives 4. With 12 items, amount is 2.
    /// </summary>
    static Analytics.AnalyticsEventInfo AddItemsAmount(this Analytics.AnalyticsEventInfo e, string fieldName = "amount")
    {
        var count = 0;
        var playerProgress = PlayerProgress.Instance;
        foreach (var slot in playerProgress.Inventory.Slots)
        {
            if (slot.Item != null)
            {
                count++;
            }
        }
        var amount = 1;
        if (count >= 25)
        {
            amount = 4;
        }
        else if (count >= 17)
        {
            amount = 3;
        }
        else if (count >= 9)
        {
            amount = 2;
        }
        Debug.LogWarningF("Add items amount, total items count = {0} amount = {1}", count, amount);
        e.AddValue(fieldName, amount);
        return e;
    }

    /// <summary>
    /// A key that was never written reads as 0.
    /// </summary>
    static int GetTotalCounterForKey(string key)
    {
        return UnityEngine.PlayerPrefs.GetInt(key, 0);
    }
    /// <summary>
    /// Read, increment, write: the first call on a fresh key returns 1. The new value is written
    /// with SetInt and returned.
    /// </summary>
    static int IncreaseTotalCounterForKey(string key)
    {
        var total = GetTotalCounterForKey(key);
        total ++;
        UnityEngine.PlayerPrefs.SetInt(key, total);
        return total;
    }
    /// <summary>
    /// Increments the counter at prefsKey and adds the new value as "number", so the first tracked
    /// occurrence is 1.
    /// </summary>
    static Analytics.AnalyticsEventInfo AddIncreasedNumber(this Analytics.AnalyticsEventInfo e, string prefsKey)
    {
        // отправляем, сколько раз событие вызывалось
        var number = IncreaseTotalCounterForKey(prefsKey);
        return e.AddValue("number", number);
    }

	/// <summary>
	/// Оправляет событие в сервер Adjust
	/// </summary>
	/// <param name="productId"> product Id на сторе</param>
	public static void TriggerAdjust(string andToken, string itoken, double price = 0, string productId = null, string orderId = null, string currencyCode = "")
	{
		// The event token is chosen by platform: the iOS token on iPhone players and the Android
		// token everywhere else. PlayerID is always attached as a callback parameter.
		var playerId = ClientCredentialsStorage.PlayerId;
		var eventToken = Application.platform == RuntimePlatform.IPhonePlayer ? itoken : andToken;

		var adjustEvent = new AdjustEvent(eventToken);
		adjustEvent.addCallbackParameter("PlayerID", playerId);

		// A price of 0 means a non-revenue event. Otherwise the order id and product id are
		// attached as callback parameters, and revenue with currency plus the progress
		// TransactionID are set on the event.
		if (price != 0)
		{
			var transactionId = PlayerProgress.Instance.TransactionID.ToString();
			adjustEvent.addCallbackParameter("TransactionID", orderId);
			adjustEvent.addCallbackParameter("ProductID", productId);

			adjustEvent.setRevenue(price, currencyCode);
			adjustEvent.setTransactionId(transactionId);
		}
		// The event is handed to the Adjust SDK's trackEvent, which sends it to the Adjust server.
		com.adjust.sdk.Adjust.trackEvent(adjustEvent);
    }
}
