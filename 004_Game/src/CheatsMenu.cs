/*
 * Provides a debug console panel of cheat buttons that change saved player progress, area
 * completion and cloud or social state, plus win and lose buttons during offline battles. Three
 * index-aligned arrays drive the main grid: title gives each label, onClick the matching static
 * action, and showOnlyInHub whether the entry is hidden outside the hub. DrawUI picks which
 * buttons to draw from the current StateManager state and returns whether the console should
 * close. Close then sets the Hub state again if a grid cheat ran while in the hub. ChangeHero and
 * UnlockHero share static selection state, so a hero must be shown before it can be unlocked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using Game.Common;
using Game.Settings;
using Local;
using Localization;
using LocalNotifications;
using HAPClient;
using HAPClient.Progress;
using Socials;
using Reward = Local.Reward;

public class CheatsMenu : IDebugConsole
{
	/// <summary>
	/// Index i must match onClick[i] and showOnlyInHub[i]. Entry 4 is overwritten by ChangeHero
	/// with the selected hero, so reordering means updating all three arrays together.
	/// </summary>
	static string[] title = { "Lose all lifes", "Restore lifes", "Delete configs", "Unlock all heroes", "Change hero", "<= Unlock hero",
		"+1 to level of party heroes", "Unlock additional inventory slots", "Increase rank",
		"Get all items", "Get 1000 coins", "Get 1000 gems", "Get a common chest", "Win all area battles with 1 stars",
		"Win all area battles with 3 stars", "Authenticate", "Autosave on cloud", "Load from cloud", "Show Achievements UI" };
	public static readonly string shortPortalPref = "shrtprtltmr";
	bool IDebugConsole.CanShow
	{
		get
		{
			// The panel is offered only once the progress, instance and area singletons exist and
			// the current battle session is not an online game.
			return (PlayerProgress.Instance != null && InstancesSystem.Instance != null &&
					AreaSystem.Instance != null &&
					!(Game.Battle.Session.Instance is Game.Battle.GameOnline));
		}
	}

	string IDebugConsole.Title { get { return ("Cheats Menu"); } }

	/// <summary>
	/// DrawUI invokes onClick[i] for the button it draws with title[i].
	/// </summary>
	readonly System.Action[] onClick = { LoseAllLifes, RestoreLifes, DeleteConfigs, UnlockAllHeroes, ChangeHero, UnlockHero,
		LevelUpForHeroes, UnlockInventorySlots, IncreaseRank, GetAllItems, GetCoins, GetGems, GetChest, WinAllAreaInstancesWithOneStar,
		WinAllAreaInstancesWithThreeStar, Authenticate, AutosaveOnCloud, LoadFromCloud, ShowAchievementsUI };

	/// <summary>
	/// Holds the hero last shown by ChangeHero, which is the one UnlockHero grants; it stays -1
	/// until ChangeHero has shown a hero.
	/// </summary>
	private static int currentHeroId = -1;
	/// <summary>
	/// True hides an entry unless the state is Hub. DrawUI reads this array only from index 3 on,
	/// because entries 0 to 2 are drawn separately.
	/// </summary>
	readonly bool[] showOnlyInHub = { false, false, true, true, true, true, true, true, true, true, false, false, false, true, true, true, true, true, true };
	/// <summary>
	/// Set when a grid cheat runs; Close reads it to decide whether to set the Hub state again.
	/// </summary>
	private bool changed = false;
	/// <summary>
	/// Static, so the test notification handler is subscribed at most once per process, across all
	/// CheatsMenu instances.
	/// </summary>
	private static bool notificationScheduled = false;

	public CheatsMenu()
	{
		// Registration happens here, so constructing the object is enough to add the panel to the
		// debug console.
		DebugConsole.AddCustomConsole(this);
	}

	~CheatsMenu()
	{
		DebugConsole.RemoveCustomConsole(this);
	}

	static void LoseAllLifes()
	{
		PlayerProgress.Instance.Lifes = 0;
		// Called after Lifes is set to 0, so the empty check inside it sees the empty state.
		PlayerProgress.Instance.FixateLifesTimerIfIsEmpty();
		PlayerProgress.Instance.Save();
	}

	static void RestoreLifes()
	{
		PlayerProgress.Instance.Lifes = SingletonBehaviour<PlayerSettings>.Instance.MaxLifes;
		PlayerProgress.Instance.Save();
	}

    static void UnlockAllHeroes()
    {
        // Grants every hero whose EarnType is not None through the normal reward path, with zero
        // currency and empty item and chest arrays.
        var reward = new Reward(0, 0, 0, 0, new ItemSettings[0],
                                MultitonBehaviour<object, HeroSettings>.AllInstances.Where(hero => (hero.EarnType != EarnType.None)).ToArray(),
                                new TreasureChestSettings[0]);
        PlayerProgress.Instance.TakeReward(reward);
        PlayerProgress.Instance.Save();
    }

	static HeroSettings[] heroes;
	static int currentHero = 0;
	static void ChangeHero()
	{
		// The list is built lazily on first use and rebuilt after each UnlockHero.
		if (heroes == null)
		{
			UpdateHeroes();
		}
		// With no selectable heroes, the label shows a fixed message and the method returns before
		// the array is indexed.
		if (heroes == null || !heroes.Any())
		{
			title[4] = "Нет героев";
			DebugConsole.customConsoles[0].DrawUI();
			return;
		}
		int step = 1;
		if (Input.GetKey(KeyCode.LeftShift))
		{
			step = 10;
		}
		// Shows the hero at the current position, then advances the position. With 5 heroes and
		// step 1, the first click shows index 0 as "(1/5)" and moves currentHero to 1; the fifth
		// click shows index 4 as "(5/5)" and wraps currentHero back to 0.
		currentHeroId = heroes[currentHero].Id;
		title[4] = string.Format("{0} id{1}\n({2}/{3})", Localizer.Instance.Localize(heroes.FirstOrDefault(hero => (hero.Id == currentHeroId)).ItemName), currentHeroId, currentHero + step, heroes.Length);
		DebugConsole.customConsoles[0].DrawUI();
		currentHero = (currentHero + step) % heroes.Length;
	}

	static void UpdateHeroes()
	{
		// Keeps only earnable heroes for which GetCurrentRarityHeroId returns their own id, sorted
		// by localized name.
		heroes = MultitonBehaviour<object, HeroSettings>.AllInstances.Where(
			hero => (hero.EarnType != EarnType.None) && (hero.Id == PlayerProgress.Instance.GetCurrentRarityHeroId(hero.Id))
		).OrderBy(hero => Localizer.Instance.Localize(hero.ItemName)).ToArray();
	}

	static void UnlockHero()
	{
		// Maps the selected hero to its current-rarity settings before granting it.
		var reward = new Reward(0, 0, 0, 0, new ItemSettings[0],
			new HeroSettings[]{PlayerProgress.Instance.GetCurrentRarityHeroSettings(
				MultitonBehaviour<object, HeroSettings>.GetInstance(currentHeroId)
			)}, // разблокируем только лучший тир.
			new TreasureChestSettings[0]);
		PlayerProgress.Instance.TakeReward(reward);
		PlayerProgress.Instance.Save();
		// Rebuilt after the grant, so the list uses the ids that GetCurrentRarityHeroId returns
		// after this unlock.
		UpdateHeroes();
	}

	static void LevelUpForHeroes()
    {
        foreach (var hero in PlayerProgress.Instance.Squad.Heroes.Where(hero => (hero != null)))
        {
            // Below TargetExp, a hero is raised exactly to TargetExp: 40 of 100 gains 60. At or
            // above the target it gains 1, so 100 becomes 101. Null squad slots are skipped.
            if (hero.Expirience < hero.TargetExp)
            {
                hero.Expirience += hero.TargetExp - hero.Expirience;
            } else {
                hero.Expirience += 1;
            }
        }
        PlayerProgress.Instance.Save();
    }
	
	static void UnlockInventorySlots()
	{
		PlayerProgress.Instance.Inventory.UnlockPages(1);
		PlayerProgress.Instance.Save();
	}
	
	static void IncreaseRank()
	{
		// Adding the difference sets Glory exactly to TargetGlory; for example, 250 with a target
		// of 400 gains 150.
		PlayerProgress.Instance.Glory += PlayerProgress.Instance.TargetGlory - PlayerProgress.Instance.Glory;
		PlayerProgress.Instance.Save();
	}

	static void GetAllItems()
	{
		InventoryProgress inventory = PlayerProgress.Instance.Inventory;
		List<ItemSettings> itemsList = new List<ItemSettings>();
		foreach (ItemSettings item in MultitonBehaviour<object, ItemSettings>.AllInstances)
		{
			if (item.EarnType != EarnType.None)
				itemsList.Add(item);
		}
		// Unlike the other reward cheats, this one passes the hero and chest arrays as null.
		PlayerProgress.Instance.TakeReward(new Reward(0, 0, 0, 0, itemsList.ToArray(), null, null));
		// Unlocks pages from index 0 up to PagesCount minus twice PagesOnScreen. With 10 pages and
		// 2 per screen that is pages 0 to 5. When PagesCount is at most twice PagesOnScreen, no
		// page is unlocked.
		for (int i = 0; i < (inventory.PagesCount - (2 * SingletonBehaviour<InventorySettings>.Instance.PagesOnScreen)); ++i)
		{
			inventory.Pages[i].Unlock();
		}
		PlayerProgress.Instance.Save();
	}

	static void GetCoins()
	{
		var reward = new Reward(1000, 0, 0, 0, new ItemSettings[0], new HeroSettings[0], new TreasureChestSettings[0]);
		PlayerProgress.Instance.TakeReward(reward);
		PlayerProgress.Instance.Save();
	}

	static void GetGems()
	{
		var reward = new Reward(0, 0, 0, 1000, new ItemSettings[0], new HeroSettings[0], new TreasureChestSettings[0]);
		PlayerProgress.Instance.TakeReward(reward);
		PlayerProgress.Instance.Save();
	}

	static void GetChest()
	{
		TreasureChestSettings chest = MultitonBehaviour<object, TreasureChestSettings>.GetInstance(999901);
		var reward = new Reward(0, 0, 0, 0, new ItemSettings[0], new HeroSettings[0], new[]{chest});
		PlayerProgress.Instance.TakeReward(reward);
		PlayerProgress.Instance.Save();
	}
	
	/// <summary>
	/// Completes the uncompleted battles in the first area that is neither a tutorial nor
	/// completed, then stops. The middle loop reads only point 0, and the break statements end both
	/// loops after that one area.
	/// </summary>
	static void WinAllInstanceBattles()
	{
		AreaSystem system =  SingletonBehaviour<AreaSystem>.Instance;
		for (int areaId = 0, areaCount = system.Count; areaId < areaCount; ++areaId)
		{
			Area area = system.GetByIndex(areaId);
			if (area.IsTutorial || area.IsCompletedArea )
				continue;
			
			for (int areaPoint = 0, areaPointCount = 1; areaPoint < areaPointCount; ++areaPoint)
			{
				Instance instance = area.GetPointByIndex(areaPoint).Instance;
				for (int instanceBattle = 0, instanceBattleCount = instance.Count;
						instanceBattle < instanceBattleCount; ++instanceBattle)
				{
					BattleInfo battle = instance.GetBattleInfo(instanceBattle);
					if (battle.IsCompleted)
						continue;

					instance.Complete(battle, 100500);
				}
				break;
			}
			break;
		}
	}
	
	static void DeleteConfigs()
	{
		Configs.DeleteDownloadedConfigs();
	}

	static void WinAllAreaInstancesWithOneStar()
	{
		// This value is the turn count passed to Instance.Complete; the one-star and three-star
		// entries differ only in it.
		WinAllAreaInstances(100500);
	}

	static void WinAllAreaInstancesWithThreeStar()
	{
		WinAllAreaInstances(0);
	}

	static void AutosaveOnCloud()
	{
		GPGCloudProgress.Instance.AutosaveProgress();
	}

	static void LoadFromCloud()
	{
		// Loading runs only when the player is signed in and cloud saving is enabled; otherwise
		// the click does nothing.
		if (SocialController.Instance.Authenticated && PlayerProgress.Instance.CloudSaveEnabled)
			GPGCloudProgress.Instance.SynchronizeCloudData(true);
	}

	static void ShowAchievementsUI()
	{
		if (SocialController.Instance.Authenticated)
			UnityEngine.Social.ShowAchievementsUI();
	}

	static void Authenticate()
	{
		SocialController.Instance.Athenticate();
	}

	/// <summary>
	/// Completes every uncompleted battle at point 0 of the first area that is not yet completed,
	/// passing turnsCount for each battle; the break ends the outer loop after that area. Unlike
	/// WinAllInstanceBattles, tutorial areas are not skipped.
	/// </summary>
	static void WinAllAreaInstances(int turnsCount)
	{
		AreaSystem system = SingletonBehaviour<AreaSystem>.Instance;
		for (int areaId = 0, areaCount = system.Count; areaId < areaCount; ++areaId)
		{
			Area area = system.GetByIndex(areaId);
			if (area.IsCompletedArea)
			{
				continue;
			}
			for (int areaPoint = 0, areaPointCount = 1; areaPoint < areaPointCount; ++areaPoint)
			{
				Instance instance = area.GetPointByIndex(areaPoint).Instance;
				for (int instanceBattle = 0, instanceBattleCount = instance.Count; instanceBattle < instanceBattleCount; ++instanceBattle)
				{
					BattleInfo battle = instance.GetBattleInfo(instanceBattle);
					if (battle.IsCompleted)
					{
						continue;
					}
					instance.Complete(battle, turnsCount);
				}
			}
			break;
		}
	}

	private void WinCurrentBattle(int rewardIndex)
	{
		// Works only in an offline session that has an enemy; otherwise the button does nothing.
		if(!(SingletonBehaviour<Game.Battle.Session>.Instance is Game.Battle.GameOffline) || Game.Battle.Session.Instance.Enemy == null)
		{
			return;
		}
		
		SingletonBehaviour<Game.Battle.Session>.Instance.Enemy.ModifierDefence.Reset();
		SingletonBehaviour<Game.Battle.Session>.Instance.Enemy.ModifierDefencePersent.Reset();

		// The turn count comes from the reward tier at rewardIndex of InstancesSystem's current
		// battle and is set one below MaxTurns, so a MaxTurns of 8 gives 7. DrawUI passes 2, 1 and
		// 0 for the three-, two- and one-star buttons.
		if (StateAdventure.LastBattleInfo != null)
		{
			Reward reward = SingletonBehaviour<InstancesSystem>.Instance.CurrentBattleInfo.GetRewardInfoByIndex(rewardIndex);
			if (reward != null)
			{
				SingletonBehaviour<Game.Battle.Session>.Instance.PlayerTurnsCount = reward.MaxTurns - 1;
			}
		}
		if (SingletonBehaviour<Game.Battle.HealthManager>.Instance != null)
		{
			// Queues ability damage equal to the enemy's full Health, from the local player to the
			// enemy; if no HealthManager exists, nothing is queued.
			SingletonBehaviour<Game.Battle.HealthManager>.Instance.Add(
				new Game.Battle.HealthManager.DamageInfo(Game.Battle.HealthManager.DamageType.AbilityDamage,
					SingletonBehaviour<Game.Battle.Session>.Instance.Enemy.Health,
					Game.Battle.Session.PlayerType.Local, Game.Battle.Session.PlayerType.Enemy, false, null));
		}
	}

	private void LoseCurrentBattle()
	{
		if(!(SingletonBehaviour<Game.Battle.Session>.Instance is Game.Battle.GameOffline) || Game.Battle.Session.Instance.Enemy == null)
		{
			return;
		}
		// Mirrors WinCurrentBattle for the opposite side: the local player's defence modifiers are
		// reset and damage equal to the player's Health is queued from the enemy. The turn count
		// is not touched.
		SingletonBehaviour<Game.Battle.Session>.Instance.Player.ModifierDefence.Reset();
		SingletonBehaviour<Game.Battle.Session>.Instance.Player.ModifierDefencePersent.Reset();
		if (SingletonBehaviour<Game.Battle.HealthManager>.Instance != null)
		{
			SingletonBehaviour<Game.Battle.HealthManager>.Instance.Add(
				new Game.Battle.HealthManager.DamageInfo(Game.Battle.HealthManager.DamageType.AbilityDamage,
					SingletonBehaviour<Game.Battle.Session>.Instance.Player.Health,
					Game.Battle.Session.PlayerType.Enemy, Game.Battle.Session.PlayerType.Local, false, null));
		}
	}

	
	private void ScheduleNotification()
	{
		if (notificationScheduled)
		{
			return;
		}
		notificationScheduled = true;
		Debug.Log("[DEBUG]:CheatMenu:ScheduleNotification - Adding notification push notification");

		// Added once. Each time the controller raises OnSheduleNotifications, the handler supplies
		// the same single test notification, with 120 as the third NotificationInfo argument.
		LocalNotificationsController.Instance.OnSheduleNotifications += delegate
		{
			LinkedList<NotificationInfo> notifiactions = new LinkedList<NotificationInfo>();
			string notificionMessage = "Testing notification icon";
			string notificionDestination = "Notification icon tested!";

			notifiactions.AddLast(new NotificationInfo(notificionMessage, notificionDestination, 120));
			Debug.Log("Added push notification #" + (notifiactions.Count - 1) + ": " + notificionMessage +
					  "/" + notificionDestination + "/" + 120);

			return notifiactions;
		};
	}

	private void ShortPortalButton()
	{
		// Any stored value above 0 counts as on. A click writes 0 or 1, and the label shows the
		// new state on the next draw.
		bool shortTimer = PlayerPrefs.GetInt(shortPortalPref, 0) > 0;
		if (GUILayout.Button("Short portal timer - " + (shortTimer ? "on" : "off"),
		GUILayout.ExpandHeight(true), GUILayout.ExpandWidth(true)))
		{
			PlayerPrefs.SetInt(shortPortalPref, shortTimer ? 0 : 1);
		}
	}

	bool IDebugConsole.DrawUI()
	{
		bool closeAfter = false;
		
		GUI.backgroundColor = Color.gray;
		GUI.contentColor = Color.Lerp(Color.red, Color.yellow, 0.5f);
		
		// Outside battle, the cheat grid and utility buttons are drawn. In battle, only an offline
		// session gets win and lose buttons, so an online battle shows none of them.
		if (StateManager.CurrentState != StateManager.State.Battle)
		{
			GUILayout.BeginHorizontal();
			
			for(int i = 0; i < 2; ++i)
			{
				if (GUILayout.Button(title[i], GUILayout.ExpandHeight(true), GUILayout.ExpandWidth(true)))
				{
					onClick[i]();
				}
			}
			GUILayout.EndHorizontal();
			GUILayout.BeginHorizontal();
			if (GUILayout.Button(title[2], GUILayout.ExpandHeight(true), GUILayout.ExpandWidth(true)))
			{
				onClick[2]();
			}
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			
			// The bound is the shorter of title and onClick, but showOnlyInHub is indexed by the
			// same i, so it must be at least as long.
			int count = Mathf.Min(title.Length, onClick.Length);
			bool isHub = StateManager.CurrentState == StateManager.State.Hub;
			for(int i = 3, k = 0; i < count; ++i)
			{
				if (isHub || !showOnlyInHub[i])
				{
					if (GUILayout.Button(title[i], GUILayout.ExpandHeight(true), GUILayout.ExpandWidth(true)))
					{
						onClick[i]();
						changed = true;
					}
					// k counts only the buttons actually drawn, so every third visible button ends
					// the row. In the hub, the 16 entries from index 3 give five full rows and one
					// button on the last row.
					if ((k = (k+1) % 3) == 0)
					{
						GUILayout.EndHorizontal();
						GUILayout.BeginHorizontal();
					}
				}
			}
			GUILayout.EndHorizontal();
			// чтобы корректно работали покупки
			if (GUILayout.Button("Consume all purchases", GUILayout.ExpandHeight(true), GUILayout.ExpandWidth(true)))
			{
				InApps.Store.ForceConsumeAllOwnedPurchases();
				// The utility buttons clear changed and ask the console to close, instead of
				// marking the hub for a refresh.
				changed = false;
				closeAfter = true;
			}
			if (GUILayout.Button("Reset server player id", GUILayout.ExpandHeight(true), GUILayout.ExpandWidth(true)))
			{
				ClientCredentialsStorage.ResetPlayerId();
				changed = false;
				closeAfter = true;
			}
			if (GUILayout.Button("Complete Tutorial", GUILayout.ExpandHeight(true), GUILayout.ExpandWidth(true)))
			{
				TutorialBase.Skip();
				StateManager.SetState(StateManager.State.Hub, true);
				TutorialPanel.Hide(null);
				changed = false;
				closeAfter = true;
			}

			if (GUILayout.Button("Schedule Notification", GUILayout.ExpandHeight(true), GUILayout.ExpandWidth(true)))
			{
				ScheduleNotification();
			}
		}
		else if (SingletonBehaviour<Game.Battle.Session>.Instance is Game.Battle.GameOffline)
		{
			if (GUILayout.Button("Win current battle 3 star", GUILayout.ExpandHeight(true), GUILayout.ExpandWidth(true)))
			{
				WinCurrentBattle(2);
				closeAfter = true;
			}
			if (GUILayout.Button("Win current battle 2 star", GUILayout.ExpandHeight(true), GUILayout.ExpandWidth(true)))
			{
				WinCurrentBattle(1);
				closeAfter = true;
			}
			if (GUILayout.Button("Win current battle 1 star", GUILayout.ExpandHeight(true), GUILayout.ExpandWidth(true)))
			{
				WinCurrentBattle(0);
				closeAfter = true;
			}
			if (GUILayout.Button("Lose current battle", GUILayout.ExpandHeight(true), GUILayout.ExpandWidth(true)))
			{
				LoseCurrentBattle();
				closeAfter = true;
			}
		}

		// Checked separately from the branches above, so the portal toggle is added whenever the
		// state is Portal.
		if (StateManager.CurrentState == StateManager.State.Portal)
		{
			ShortPortalButton();
		}
		
		return closeAfter;
	}

	void IDebugConsole.Close()
	{
		// Sets the Hub state again only if a grid cheat ran and the state is still Hub; changed is
		// cleared either way.
		if (changed && StateManager.CurrentState == StateManager.State.Hub)
		{
			StateManager.SetState(StateManager.State.Hub, true);
		}
		changed = false;
	}
}
