/*
 * Launches a battle through BattleController and turns the session's final status into a win, lose
 * or draw state. StartBattle runs a coroutine that, for PvE and Event battles, first waits for the
 * CanStartPvE go-ahead. It then subscribes to BattleController.OnBattleStart, which reveals the
 * battle canvas once. If the battle starts, it subscribes one of three status handlers to
 * Session.Instance by mode, and each handler unsubscribes itself on a terminal status. A
 * PlayerPrefs flag is cleared on activation and set on deactivation, and back-button presses go to
 * registered listeners in priority order once the tutorial is complete.
 */
using Game;
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Battle;
using Game.Battle.Visual;
using Game.Settings;
using UnityEngine;

public sealed class StateBattle : StateAbstract
{
	private const string PREFS_BATTLE_END_SUCCESS_FLAG = "btlendscsflg";

	public interface IBackButtonListener
	{
		void Clicked();
	}

	[SerializeField] private HeroesIconsManager heroesIconsManagerPrefab = default;
	[SerializeField] private GameObject battleCanvas = default;

	private HeroesIconsManager heroesIconsManager;

	private bool canStartPvE;
	/// <summary>
	/// Keyed by priority. SortedList keeps keys ascending, so BackButtonClicked calls lower numbers
	/// first, and because keys must be unique, AddBackButtonListener resolves collisions.
	/// </summary>
	private SortedList<int, IBackButtonListener> backButtonListeners = new SortedList<int, IBackButtonListener>();

	public BattleScreen BattleScreen { get; private set; }
	/// <summary>
	/// Snapshot taken in OnActivate, as the battle state is entered.
	/// </summary>
	public static int LastCompletedAreasCount { get; private set; }

	public static bool IsLastBattleEndSuccess {
		get {
			// A missing key reads as 1, so before any battle has been entered the flag reports
			// true.
			return PlayerPrefs.GetInt(PREFS_BATTLE_END_SUCCESS_FLAG, 1) > 0;
		}
		set {
			PlayerPrefs.SetInt(PREFS_BATTLE_END_SUCCESS_FLAG, (value ? 1 : 0));
			// Save writes the change right away rather than waiting for the application to quit.
			PlayerPrefs.Save();
		}
	}
	/// <summary>
	/// Null and already registered listeners are ignored. A taken priority is bumped up until it is
	/// free: adding at 5 when 5 and 6 are used stores the listener at 7, so it runs after both.
	/// </summary>
	public void AddBackButtonListener(int priority, IBackButtonListener listener)
	{
		if (listener == null || backButtonListeners.ContainsValue(listener))
		{
			return;
		}

		while (backButtonListeners.ContainsKey(priority))
		{
			++priority;
		}

		backButtonListeners.Add(priority, listener);
	}

	public void RemoveBackButtonListener(IBackButtonListener listener)
	{
		if (backButtonListeners.ContainsValue(listener))
		{
			// AddBackButtonListener rejects duplicates, so at most one entry matches and
			// IndexOfValue finds it.
			backButtonListeners.RemoveAt(backButtonListeners.IndexOfValue(listener));
		}
	}
	/// <summary>
	/// Looked up with GetComponentInChildren on every access; the result is not cached.
	/// </summary>
	public Canvas BattleCanvas { get { return battleCanvas.GetComponentInChildren<Canvas>(); } }

	public override void OnActivate()
	{
		// Stays hidden until BattleController raises OnBattleStart.
		battleCanvas.SetActive(false);
		// Reads false while this state is active, and stays false if the state is never
		// deactivated afterwards.
		IsLastBattleEndSuccess = false;
		LastCompletedAreasCount = StateAdventure.ComputeCompletedAreasCount();
	}

	public override void OnDeactivate()
	{
		IsLastBattleEndSuccess = true;
	}
	
	public void StartBattle(BattleController.Mode mode, EventSettings eventInfo = null)
	{
		StartCoroutine(StartBattleCoroutine(mode, eventInfo));
	}

	/// <summary>
	/// A one-way latch: nothing in this class clears it, so once it is set, later PvE and Event
	/// battles start without waiting.
	/// </summary>
	public void CanStartPvE() {
		canStartPvE = true;
	}
	
	IEnumerator StartBattleCoroutine(BattleController.Mode mode, EventSettings eventInfo = null)
	{
		if (mode == BattleController.Mode.PvE || mode == BattleController.Mode.Event) {
			// Polls once per frame until CanStartPvE is called.
			while (!canStartPvE) {
				yield return null;
			}
		}
		
		// Subscribed before BattleStart, so the event is caught even if BattleStart raises it
		// during the call.
		BattleController.OnBattleStart += BattleController_OnBattleStart;
		bool canStartBattle = BattleController.Instance.BattleStart(mode, eventInfo);
		if (canStartBattle)
		{
			// Without a session, no status handler is attached, and no result state is set from
			// this class.
			if (Session.Instance != null)
			{
				if (mode == BattleController.Mode.PvP)
				{
					Sounds.PlayMusic("combat_music_3");
					Session.Instance.OnStatusChange += OnGameStatusChangePvP;
				}
				else if (mode == BattleController.Mode.Event)
				{
					Sounds.PlayMusic("combat_event_music");
					Session.Instance.OnStatusChange += OnGameStatusChangeEventPvP;
				}
				else
				{
					Sounds.PlayMusic("combat_music_3");
					Session.Instance.OnStatusChange += OnGameStatusChangePvE;
				}
			}
		}
		else
		{
			// The battle was refused, so the start handler is detached rather than left waiting.
			BattleController.OnBattleStart -= BattleController_OnBattleStart;
		}
	}
	
	private void BattleController_OnBattleStart()
	{
		// One-shot: the handler detaches itself before showing the canvas.
		BattleController.OnBattleStart -= BattleController_OnBattleStart;
		battleCanvas.SetActive(true);
	}

	private void OnGameStatusChangePvE(Session.GameStatus status)
	{
		switch (status) {
			// In PvE a draw is treated like a win. Any other status is ignored, and the handler
			// stays subscribed.
			case Session.GameStatus.PlayerWin:
			case Session.GameStatus.Draw:
				Session.Instance.OnStatusChange -= OnGameStatusChangePvE;
				StateManager.SetState(StateManager.State.WinPvE);
				Sounds.PlaySound("combat_win");
				break;
			case Session.GameStatus.EnemyWin:
				// Marks the adventure win streak as lost before switching to the lose state.
				HAPClient.ClientBase<HAPClient.Progress.ClientProgress>.Instance.IsWinstreakLostInAdventure = true;
				Session.Instance.OnStatusChange -= OnGameStatusChangePvE;
				StateManager.SetState(StateManager.State.LosePvE);
				Sounds.PlaySound("combat_losing");
				break;
		}
	}

	private void OnGameStatusChangePvP(Session.GameStatus status)
	{
		switch (status) {
			case Session.GameStatus.Draw:
				Session.Instance.OnStatusChange -= OnGameStatusChangePvP;
				StateManager.SetState(StateManager.State.DrawPVP);
				break;
			case Session.GameStatus.PlayerWin: 
				Session.Instance.OnStatusChange -= OnGameStatusChangePvP;
				StateManager.SetState(StateManager.State.WinPvP);
				Sounds.PlaySound("combat_win");
				break;
			case Session.GameStatus.EnemyWin:
				Session.Instance.OnStatusChange -= OnGameStatusChangePvP;
				StateManager.SetState(StateManager.State.LosePvP);
				Sounds.PlaySound("combat_losing");
				break;
		}
	}

	private void OnGameStatusChangeEventPvP(Session.GameStatus status)
	{
		switch (status) {
			case Session.GameStatus.Draw:
				Session.Instance.OnStatusChange -= OnGameStatusChangeEventPvP;
				// In an event battle a draw leads to the reward state, with no sound.
				StateManager.SetState(StateManager.State.BattleRewardEventPvP);
				break;
			case Session.GameStatus.PlayerWin: 
				Session.Instance.OnStatusChange -= OnGameStatusChangeEventPvP;
				StateManager.SetState(StateManager.State.WinEventPVP);
				Sounds.PlaySound("combat_win");
				break;
			case Session.GameStatus.EnemyWin:
                Session.Instance.OnStatusChange -= OnGameStatusChangeEventPvP;
                StateManager.SetState(StateManager.State.LoseEventPVP);
                Sounds.PlaySound("combat_losing");
                break;
		}
	}
	
	protected override void Awake()
	{
		base.Awake();
		// BattleScreen sits on the canvas object itself. The icons manager is instantiated and
		// parented without keeping its world position.
		BattleScreen = battleCanvas.GetComponent<BattleScreen>();
		(heroesIconsManager = Instantiate(heroesIconsManagerPrefab)).transform.SetParent(transform, false);
	}
	
	public override void BackButtonClicked()
	{
		// The back button does nothing until the tutorial is complete.
		if (!Local.PlayerProgress.Instance.Tutorial.IsComplete) {
			return;
		}

		foreach (var entry in backButtonListeners)
		{
			entry.Value.Clicked();
		}
	}

	/// <summary>
	/// The update alert is never shown during battle.
	/// </summary>
	public override bool IsCanShowUpdateAlert => false;
}
