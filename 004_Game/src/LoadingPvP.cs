/*
 * Drives the PvP matchmaking screen. The player starts a search, and the server, through the
 * ILoadingPvP and IPvP interfaces, reports a found enemy, refusals, not-found results or errors;
 * the screen then moves between searching, found and idle views. Lives are reserved when an enemy
 * is found and returned on refusal or error, and a ready countdown accepts the fight
 * automatically. Awake picks the entry mode from StateManager.CurrentState (win, lose or draw
 * result, or a fresh search), and OnActivate/OnDeactivate pair the connection and system-message
 * subscriptions that can reset the screen through SetInitialState. Update animates decorative
 * wheels through an Idle, Start, Loop, End state machine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Battle;
using UnityEngine;
using UI.DialogWindows;
using System.Linq;

public sealed class LoadingPvP : StateAbstract, Match3.Game.Interfaces.ILoadingPvP, HAPClient.ISystemMessagesReceiver, Match3.Game.Interfaces.IPvP, Match3.Game.Interfaces.IBaseInterface
{
	[SerializeField]
	private UI.PvpLoading.ViewSettings.PanelSettings panelSettings;
	[SerializeField]
	private UI.PvpLoading.ViewSettings.VersusSettings versusSettings;
	[SerializeField]
	private UI.PvpLoading.ViewSettings.ConfirmSettings confirmSettings;
	[SerializeField]
	private UI.PvpLoading.ViewSettings.WheelsSettings wheelsSettings;
	[SerializeField]
	private UI.PvpLoading.ViewSettings.WinLoseSettings winLoseSettings;
	[SerializeField]
	private GameObject backButton;
	[SerializeField]
	private SquadPvP playerSquad;
	[SerializeField]
	private SquadPvP enemySquad;
	[SerializeField]
	private GameObject[] resultScreenHidden;
	[SerializeField]
	private GameObject[] winScreenHidden;
	[SerializeField]
	private GameObject[] loseScreenHidden;
	/// <summary>
	/// True from SetSearchState until EnemyFound or SetInitialState; blocks repeat start clicks and
	/// makes the back button ask the server to exit the arena.
	/// </summary>
	bool isSearching = false;
	/// <summary>
	/// Set by EnemyFound and cleared by SetSearchState and SetInitialState; while true lives are
	/// reserved, so error paths return them, and IsCanDestroy waits for a session enemy.
	/// </summary>
	public bool isEnemyFound = false;
	/// <summary>
	/// Marks that the player asked to leave, so server replies (refusal, exit confirmation,
	/// disconnect) route to Hub instead of resuming the search.
	/// </summary>
	bool isBackButtonClicked = false;
	/// <summary>
	/// Mirrors the back button's enabled state; BackButtonClicked ignores presses while false.
	/// </summary>
	bool isBackButtonCanClick = true;
	/// <summary>
	/// Phase of the wheel animation run by Update; changed only through SetWheelsState so the Start
	/// and End phases are not skipped.
	/// </summary>
	LoadingPvP.WheelsState wheelsState;
	/// <summary>
	/// Seconds spent in the current Start or End phase; reset to zero on each entry into them.
	/// </summary>
	float wheelsTime;
	/// <summary>
	/// Handle of the running ReadyTimer, kept so a skip or manual accept can stop it before it
	/// accepts on its own.
	/// </summary>
	IEnumerator readyTimer;
	/// <summary>
	/// Set by ReceivedConnectionStatus and cleared in OnActivate; the versus animation chain in
	/// StartFight waits for it before switching to Battle.
	/// </summary>
	bool isConnectionStatusReceived;
	/// <summary>
	/// Lets SetInitialState show the lost-connection window once per search attempt;
	/// OnStartSearchClick re-arms it.
	/// </summary>
	bool canShowLostConnectionWindow = true;

	/// <summary>
	/// Enemy from the latest EnemyFound, used for analytics and the bot flag; cleared whenever a
	/// new search starts or nothing is found.
	/// </summary>
	Match3.Game.Interfaces.PvPEnemyInfoWrapper lastFoundedEnemyInfo;
	/// <summary>
	/// Set by EnemyNotFound so a delayed callback left by SetSearchState does not restart the
	/// wheels after the search already failed.
	/// </summary>
	bool receivedNotFound = false;
	/// <summary>
	/// Set when the ready timer expires; while true SetBackButtonEnabled refuses to re-enable the
	/// back button. Cleared by either refusal.
	/// </summary>
	bool isFightStarted = false;

	private bool IsFromPvPEventButton
	{
		get
		{
			return StateManager.LastState == StateManager.State.Event;
		}
	}

	/// <summary>
	/// Starts a search unless one is already running. With no lives it shows the not-enough-lives
	/// dialog and calls itself again on close if lives are now above zero. Otherwise it enters the
	/// duel arena with a 10-second enemy timeout; the first search on this screen passes isAgain
	/// false, so SetSearchState plays the full show animation, while later ones use the shorter
	/// repeat path.
	/// </summary>
	public void OnStartSearchClick()
	{
		if (this.isSearching)
			return;

		if (Local.PlayerProgress.Instance.Lifes < 1)
		{
			var dialog = UnityEngine.Object.Instantiate(UI.WindowPrefabs.Instance.notEnoughLifesDialogPrefab);
			if (dialog != null)
			{
				dialog.Show();

				dialog.Closed += delegate
				{
					if (Local.PlayerProgress.Instance.Lifes  > 0)
						this.OnStartSearchClick();
				};
			}
			return;
		}

		this.canShowLostConnectionWindow = true;
		this.panelSettings.Set(UI.PvpLoading.ViewSettings.PanelSettings.Bool.StartWithSearch);

		HAPClient.Progress.ClientProgress.Instance.EnterInDuelArena();
		this.confirmSettings.EnemySearchTimeout = 10;
		this.SetSearchState(!this.confirmSettings.IsFirstSearch);

		lastFoundedEnemyInfo = null;

		GameAnalyticsTracker.SearchArenaOpponent(IsFromPvPEventButton);
	}

	/// <summary>
	/// Stops the auto-accept timer, then sends the skip request and deducts and saves the gold only
	/// when the balance covers PvpSkipEnemyCost. The confirm buttons are disabled in both cases.
	/// </summary>
	public void OnSkipClick()
	{
		if (readyTimer != null)
		{
			StopCoroutine(readyTimer);
			readyTimer = null;
		}

		if (Local.PlayerProgress.Instance.Gold >= Game.Settings.PlayerSettings.Instance.PvpSkipEnemyCost)
		{
			HAPClient.ClientBase<HAPClient.Progress.ClientProgress>.Instance.SkipCurrentEnemy(false);
			Local.PlayerProgress.Instance.Gold -= Game.Settings.PlayerSettings.Instance.PvpSkipEnemyCost;
			Local.PlayerProgress.Instance.Save();
		}

		confirmSettings.SetButtonsEnabled(false);

		GameAnalyticsTracker.ChangeArenaOpponent(lastFoundedEnemyInfo.EnemyProgress, lastFoundedEnemyInfo.IsBot);
	}

	/// <summary>
	/// Stopping the timer first keeps ReadyTimer from sending a second StartFight. The waiting view
	/// stays until IPvP.StartFight or a refusal callback arrives.
	/// </summary>
	public void OnStartFightClick()
	{
		if (readyTimer != null)
		{
			StopCoroutine(readyTimer);
			readyTimer = null;
		}

		HAPClient.ClientBase<HAPClient.Progress.ClientProgress>.Instance.StartFight();

		this.confirmSettings.SetWaitingForEnemy();
	}

	/// <summary>
	/// From a win or lose result it first moves to BattleRewardPvP. When connected, a found enemy
	/// is skipped and a running search is exited through the server, whose reply (PlayerRefused or
	/// ExitConfirmation) then sees isBackButtonClicked and goes to Hub; in every other case it goes
	/// to Hub directly.
	/// </summary>
	public void OnBackButtonClick()
	{
		var isConnected = HAPClient.Progress.ClientProgress.Instance.IsConnected;
		isBackButtonClicked = true;

		var isGoToAnimation = StateManager.CurrentState == StateManager.State.WinPvP || StateManager.CurrentState == StateManager.State.LosePvP;
		if (isGoToAnimation)
			GoToState(StateManager.State.BattleRewardPvP);

		if (isEnemyFound && isConnected)
			HAPClient.ClientBase<HAPClient.Progress.ClientProgress>.Instance.SkipCurrentEnemy(true);
		else if (isSearching && isConnected)
			HAPClient.ClientBase<HAPClient.Progress.ClientProgress>.Instance.ExitFromArena();
		else
			GoToState(StateManager.State.Hub);
	}


	#region ILoadingPvP
	/// <summary>
	/// Server-side search restart with the given timeout; always takes the repeat path of
	/// SetSearchState.
	/// </summary>
	void Match3.Game.Interfaces.ILoadingPvP.StartSearch(int enemyTimeout)
	{
		this.confirmSettings.EnemySearchTimeout = enemyTimeout;
		SetSearchState(true);

		lastFoundedEnemyInfo = null;
	}

	/// <summary>
	/// Goes to Hub only when the server confirms an exit the player asked for with back; the flag
	/// is cleared either way so a later confirmation is not misread.
	/// </summary>
	void Match3.Game.Interfaces.ILoadingPvP.ExitConfirmation(bool isConfirmed)
	{
		if (isConfirmed && isBackButtonClicked)
			GoToState(StateManager.State.Hub);

		isBackButtonClicked = false;
	}

	/// <summary>
	/// Only the not-enough-gold case changes the view.
	/// </summary>
	void Match3.Game.Interfaces.ILoadingPvP.CanNotSkipEnemy(bool isNoEnoughGold)
	{
		if (isNoEnoughGold)
			confirmSettings.DisableSkipButton();
	}

	/// <summary>
	/// Returns the lives reserved in EnemyFound. Without a back press it sets IsSkipped, so the
	/// repeat search shows the searching text rather than the enemy-refused text, and searches
	/// again.
	/// </summary>
	void Match3.Game.Interfaces.ILoadingPvP.PlayerRefused()
	{
		isFightStarted = false;
		GiveBackPlayerLifes();

		if (isBackButtonClicked)
			GoToState(StateManager.State.Hub);
		else
		{
			confirmSettings.IsSkipped = true;
			SetSearchState(true);
		}
	}

	/// <summary>
	/// Returns lives and searches again; isEnemyFound is still true here, so the repeat path shows
	/// the enemy-refused text unless IsSkipped is set.
	/// </summary>
	void Match3.Game.Interfaces.ILoadingPvP.EnemyRefused()
	{
		CloseHeroInfo();
		isFightStarted = false;
		GiveBackPlayerLifes();
		SetSearchState(true);

		GameAnalyticsTracker.RefusedPVP(lastFoundedEnemyInfo != null && lastFoundedEnemyInfo.IsBot);
	}

	/// <summary>
	/// Resets the view first, then shows the not-enough-lives dialog.
	/// </summary>
	void Match3.Game.Interfaces.ILoadingPvP.NotEnoughLifes()
	{
		SetInitialState();

		var dialog = UnityEngine.Object.Instantiate(UI.WindowPrefabs.Instance.notEnoughLifesDialogPrefab);
		if (dialog != null)
			dialog.Show();
	}

	void Match3.Game.Interfaces.ILoadingPvP.EnemyNotFound()
	{
		// receivedNotFound also stops a pending repeat-search callback from restarting the wheels.
		SetInitialState();

		lastFoundedEnemyInfo = null;
		receivedNotFound = true;
	}
	#endregion

	#region IPvP
	/// <summary>
	/// Both sides accepted. It blocks squad clicks, hides the confirm panel and registers a PvP
	/// BattleStarter for the Battle state, then chains callbacks: after the hide animation the
	/// versus view is shown, after its animation it waits for ReceivedConnectionStatus, then goes
	/// to Battle.
	/// </summary>
	void Match3.Game.Interfaces.IPvP.StartFight(Local.PlayerProgress enemyProgress, long eventProgress)
	{
		CloseHeroInfo(true);

		confirmSettings.SetWaitingForEnemy();
		confirmSettings.Set(UI.PvpLoading.ViewSettings.ConfirmSettings.Trigger.Hide);

		StateManager.Subscribe(new Game.Battle.BattleStarter(Game.Battle.BattleController.Mode.PvP), StateManager.State.Battle);

		Coroutiner.InvokeAfterDelay(confirmSettings.HideAnimationLength, () =>
		{
			versusSettings.Show();

			Coroutiner.InvokeAfterDelay(versusSettings.AnimationLength, () =>
			{
				Coroutiner.InvokeAfter(() => isConnectionStatusReceived, () =>
				{
					GoToState(StateManager.State.Battle);
				});
			});
		});

		// These run at once, before any of the delayed callbacks above; the bot flag falls back to
		// false when no enemy info is held.
		GameOnlinePvP.StartFightTime = DateTime.UtcNow;
		GameOnlinePvP.IsBattleWithBot = lastFoundedEnemyInfo != null ? lastFoundedEnemyInfo.IsBot : false;
		GameAnalyticsTracker.StartBattleArena(lastFoundedEnemyInfo != null ? lastFoundedEnemyInfo.IsBot : false, IsFromPvPEventButton);
	}

	/// <summary>
	/// Waits until Session.Instance is a GameOnlinePvP, then, only if its battle has not started,
	/// creates the enemy, approves the start, seeds the field and, once the state has left Loading,
	/// tells the server the game screen is loaded.
	/// </summary>
	void Match3.Game.Interfaces.IPvP.CreateBattle(Local.PlayerProgress enemyProgress, int fieldSeed, bool allowOnlyMatch3)
	{
		Coroutiner.InvokeAfter(() => Session.Instance is GameOnlinePvP, () =>
		{
			var pvp = Session.Instance as GameOnlinePvP;
			if (pvp != null && !pvp.IsBattleStarted)
			{
				pvp.CreateEnemy(enemyProgress);
				Match3.Game.Interface.Get<Match3.Game.Interfaces.IBattleController>().ApproveOnlineBattleStartRequest();
				pvp.OnStartPvP(fieldSeed, allowOnlyMatch3);
				Coroutiner.InvokeAfter(() => StateManager.CurrentState != StateManager.State.Loading, () =>
				{
					HAPClient.PvP.ClientPvP.Instance.GameScreenLoaded();
				});
			}
		});
	}

	/// <summary>
	/// Rejoins a running game from a server snapshot, using the enemy stored in
	/// GameOnline.LastEnemy by EnemyFound. The stopwatch measures how long the wait for the session
	/// took.
	/// </summary>
	void Match3.Game.Interfaces.IPvP.CreateBattle(Protocol.PvP.GameState gameState, Protocol.PvP.TurnState turnState)
	{
		var sw = System.Diagnostics.Stopwatch.StartNew();
		Coroutiner.InvokeAfter(() => Session.Instance is GameOnlinePvP, () =>
		{
			var pvp = Session.Instance as GameOnlinePvP;
			if (pvp != null && !pvp.IsBattleStarted)
			{
				pvp.CreateEnemy(GameOnline.LastEnemy);
				Match3.Game.Interface.Get<Match3.Game.Interfaces.IBattleController>().ApproveOnlineBattleStartRequest();
				pvp.OnStartPvP(gameState.Field);

				// time to adjust turn timer
				var timerCorrection = (float)sw.Elapsed.TotalSeconds + turnState.Timer;
				var myTurn = turnState.YouTurn;
				var alreadyMoved = turnState.AlreadyMoved;
				// Each full turn Duration that fits flips whose turn it is and clears
				// alreadyMoved. Example: Duration 20, Timer 15, 8 s waited gives 23, which becomes
				// 3 with the turn flipped; exactly 20 is left unchanged because the test is
				// strict.
				while (timerCorrection > Game.Settings.GameTimerSettings.Instance.Duration)
				{
					timerCorrection -= Game.Settings.GameTimerSettings.Instance.Duration;
					myTurn = !myTurn;
					alreadyMoved = false;
				}
				pvp.SynchronizeTurnState(myTurn, timerCorrection, alreadyMoved);

				// The snapshot is applied only after the Loading state ends and the server has
				// been notified.
				Coroutiner.InvokeAfter(() => StateManager.CurrentState != StateManager.State.Loading, () =>
				{
					HAPClient.PvP.ClientPvP.Instance.GameScreenLoaded();
					pvp.Synchronize(gameState);
				});
			}
		});
	}
	#endregion

	#region ILoadingPvP
	/// <summary>
	/// Locks the back button, enables the confirm buttons with their timer, winds the wheels down
	/// and builds the enemy squad. The enemy is stored in GameOnline.LastEnemy for battle creation
	/// and the result screen, lives are reserved, and ReadyTimer accepts the fight after
	/// PairWaitTime seconds unless stopped.
	/// </summary>
	void Match3.Game.Interfaces.ILoadingPvP.EnemyFound(Match3.Game.Interfaces.PvPEnemyInfoWrapper enemy)
	{
		CloseHeroInfo();
		Debug.LogWarningF(
		                  "[LoadingPvP](ILoadingPvP.EnemyFound): Enemy name: {0} isBot: {1}", enemy.EnemyProgress.Name, enemy.IsBot);

		SetBackButtonEnabled(false);
		confirmSettings.SetButtonsEnabled(true);
		confirmSettings.Set(UI.PvpLoading.ViewSettings.ConfirmSettings.Trigger.Timer);
		SetWheelsState(LoadingPvP.WheelsState.End);
		if (enemySquad != null)
		{
			Debug.LogWarningF("[RPG-5112][LoadingPvP](ILoadingPvP.EnemyFound) - enemySquad.Build(name: \"{0}\", grade: \"{1}\")", enemy.EnemyProgress.Name, enemy.EnemyProgress.GradesCollected);
			enemySquad.Build(enemy.EnemyProgress, false);
		}
		else
		{
			Debug.LogWarning("[RPG-5112][LoadingPvP](ILoadingPvP.EnemyFound) - ignore enemySquad.Build");
		}
		Debug.LogWarningF("[RPG-5112][LoadingPvP](ILoadingPvP.EnemyFound) - set GameOnline.LastEnemy to (name: \"{0}\", grade: \"{1}\")", enemy.EnemyProgress.Name, enemy.EnemyProgress.GradesCollected);
		GameOnline.LastEnemy = enemy.EnemyProgress;
		panelSettings.Set(UI.PvpLoading.ViewSettings.PanelSettings.Bool.Finded);
		isSearching = false;
		isEnemyFound = true;
		GetPlayerLifes();

		// The assignment inside StartCoroutine keeps the handle that OnSkipClick and
		// OnStartFightClick stop.
		StartCoroutine(readyTimer = ReadyTimer(Game.Settings.ServerSettings.Instance.PairWaitTime));

		lastFoundedEnemyInfo = enemy;

		GameAnalyticsTracker.FoundArenaOpponent(enemy.IsBot);
	}

	/// <summary>
	/// Lives are returned only if an enemy was found, since only then were they reserved. Closing
	/// the sorry window leads to Hub.
	/// </summary>
	void Match3.Game.Interfaces.IPvP.InternalError()
	{
		CloseHeroInfo();
		if (isEnemyFound)
			GiveBackPlayerLifes();
		ShowSorryWindow(isSorry: true, onClose: () =>
		{
			GoToState(StateManager.State.Hub);
		});
		SetInitialState();
	}

	void Match3.Game.Interfaces.IPvP.ReceivedConnectionStatus()
	{
		isConnectionStatusReceived = true;
	}
	#endregion

	/// <summary>
	/// Clears its own handle before accepting, and sets isFightStarted so the back button stays
	/// locked from here on.
	/// </summary>
	IEnumerator ReadyTimer(float delay)
	{
		yield return new WaitForSeconds(delay);
		readyTimer = null;
		isFightStarted = true;
		OnStartFightClick();
	}

	/// <summary>
	/// Enabling is ignored once the fight has started; disabling always applies. Updates both the
	/// button's look and isBackButtonCanClick.
	/// </summary>
	void SetBackButtonEnabled(bool isEnabled)
	{
		if (isEnabled && isFightStarted) return;

		DisableUI.SetEnabled(backButton, isEnabled);
		isBackButtonCanClick = isEnabled;
	}

	/// <summary>
	/// Acts only on squads that exist; disableClick is used when the fight starts so no hero info
	/// can be reopened.
	/// </summary>
	void CloseHeroInfo(bool disableClick = false)
	{
		if (playerSquad != null)
		{
			playerSquad.CloseHeroInfo();
			if (disableClick)
				playerSquad.DisableSquadClick();
		}

		if (enemySquad != null)
		{
			enemySquad.CloseHeroInfo();
			if (disableClick)
				enemySquad.DisableSquadClick();
		}
	}

	/// <summary>
	/// If already searching, only the Search trigger is replayed. Otherwise the first search shows
	/// the panel and starts the wheels at once, while a repeat shows Finded or Failed and, after
	/// ShowAgainAnimationLength, restarts the wheels if still connected and no not-found arrived.
	/// The enemy-refused text is chosen only when an enemy had been found and not skipped by the
	/// player.
	/// </summary>
	void SetSearchState(bool isAgain, bool startWheels = true)
	{
		if (isSearching)
		{
			confirmSettings.Set(UI.PvpLoading.ViewSettings.ConfirmSettings.Trigger.Search);
			return;
		}

		SetBackButtonEnabled(true);
		confirmSettings.SetButtonsEnabled(false);
		receivedNotFound = false;

		if (!isAgain)
		{
			confirmSettings.SetSearchingText();
			confirmSettings.Set(UI.PvpLoading.ViewSettings.ConfirmSettings.Trigger.Show);

			panelSettings.Set(UI.PvpLoading.ViewSettings.PanelSettings.Bool.Click);
			SetWheelsState(LoadingPvP.WheelsState.Start);
		}
		else
		{
			panelSettings.Set(isEnemyFound ? UI.PvpLoading.ViewSettings.PanelSettings.Bool.Finded : UI.PvpLoading.ViewSettings.PanelSettings.Bool.Failed);
			confirmSettings.Set(UI.PvpLoading.ViewSettings.ConfirmSettings.Trigger.Search);
			confirmSettings.SetSearchingText();

			// isEnemyFound is cleared at the end of this method, before the delayed callback runs,
			// so its value is captured here.
			var cachedIsEnemyFound = isEnemyFound;
			Coroutiner.InvokeAfterDelay(panelSettings.ShowAgainAnimationLength, () =>
			{
				if(!HAPClient.ClientBase<HAPClient.Progress.ClientProgress>.Instance.IsConnected)
					return;

				if (startWheels && !receivedNotFound)
				{
					SetWheelsState(LoadingPvP.WheelsState.Start);
					if (cachedIsEnemyFound && !confirmSettings.IsSkipped)
						confirmSettings.SetEnemyRefusedText();
					else
						confirmSettings.SetSearchingText();
				}
			});
		}
		confirmSettings.IsFirstSearch = false;
		isSearching = true;
		isEnemyFound = false;
	}

	#region StateAbstract
	/// <summary>
	/// Hardware or system back presses are ignored while the button is locked.
	/// </summary>
	public override void BackButtonClicked()
	{
		if (isBackButtonCanClick)
			OnBackButtonClick();
	}

	public override bool IsCanShowUpdateAlert { get { return true; } }

	/// <summary>
	/// While an enemy is found, destruction waits until Session.Instance exists with a non-null
	/// Enemy.
	/// </summary>
	public override bool IsCanDestroy
	{
		get
		{
			return base.IsCanDestroy && (!isEnemyFound || Session.Instance != null && Session.Instance.Enemy != null);
		}
	}

	/// <summary>
	/// The panel is set to Loaded only after the state switch finishes. Each subscription here is
	/// removed in OnDeactivate, and any open PvP connection is dropped with a goodbye.
	/// </summary>
	public override void OnActivate()
	{
		Coroutiner.InvokeAfter(() => !StateManager.IsSwitching, () =>
		{
			panelSettings.Set(UI.PvpLoading.ViewSettings.PanelSettings.Bool.Loaded);
		});

		HAPClient.Progress.ClientProgress.Instance.Subscribe(OnConnectionChanged);
		HAPClient.Progress.ClientProgress.Instance.SubscribeToInitialConnectionFailed(SetInitialState);
		HAPClient.Progress.ClientProgress.Instance.SubscribeToSystemMessages(this);

		this.isConnectionStatusReceived = false;
		if (HAPClient.PvP.ClientPvP.Instance.IsConnected)
			HAPClient.PvP.ClientPvP.Instance.Disconnect(sayGoodbye: true);
	}	
	
	public override void OnDeactivate()
	{
		HAPClient.Progress.ClientProgress.Instance.Unsubscribe(OnConnectionChanged);
		HAPClient.Progress.ClientProgress.Instance.UnsubscribeFromInitialConnectionFailed(SetInitialState);
		HAPClient.Progress.ClientProgress.Instance.UnsubscribeFromSystemMessages(this);
	}
	#endregion


	/// <summary>
	/// Only losses of connection are handled. A pending back press goes to Hub. For an aborted
	/// connection with an enemy found, the no-connection window leads to Hub and is shown only
	/// while still on LoadingPvP with no switch or session in progress; without an enemy the view
	/// resets.
	/// </summary>
	void OnConnectionChanged(bool isConnected)
	{
		if(!isConnected)
		{
			CloseHeroInfo();
			if(isBackButtonClicked)
				GoToState(StateManager.State.Hub);
			else if(HAPClient.Progress.ClientProgress.Instance.IsLastConnectionAborted)
			{
				if (isEnemyFound)
					ShowSorryWindow(isSorry: false, onClose: () => GoToState(StateManager.State.Hub), showCondition: () => StateManager.CurrentState == StateManager.State.LoadingPvP && !StateManager.IsSwitching && Session.Instance == null);
				else
					SetInitialState();
			}
		}
	}

	/// <summary>
	/// Deferred to the end of the frame. The connection branch reads as (failed, and neither
	/// authorizing nor connecting) or aborted; it shows the start text and, once per attempt, the
	/// no-connection window. Otherwise a running search shows the not-found text. All search flags
	/// and IsSkipped are then cleared.
	/// </summary>
	void SetInitialState()
	{
		Coroutiner.InvokeAtEndOfFrame(() =>
		{
			SetBackButtonEnabled(true);
			SetWheelsState(LoadingPvP.WheelsState.Idle);
			if (!HAPClient.ClientBase<HAPClient.Progress.ClientProgress>.Instance.IsLastConnectionSuccess &&
				HAPClient.ClientBase<HAPClient.Progress.ClientProgress>.Instance.State != HAPClient.ClientBase.StateType.Authorization &&
				HAPClient.ClientBase<HAPClient.Progress.ClientProgress>.Instance.State != HAPClient.ClientBase.StateType.Connecting
				||
				HAPClient.ClientBase<HAPClient.Progress.ClientProgress>.Instance.IsLastConnectionAborted)
			{
				confirmSettings.SetStartText();
				if (canShowLostConnectionWindow)
				{
					canShowLostConnectionWindow = false;
					ShowSorryWindow();
				}
			}
			else if (isSearching)
				confirmSettings.SetNotFoundText();

			confirmSettings.Set(UI.PvpLoading.ViewSettings.ConfirmSettings.Trigger.Show);

			panelSettings.Set(UI.PvpLoading.ViewSettings.PanelSettings.Bool.Failed);
			isSearching = false;
			isEnemyFound = false;
			isBackButtonClicked = false;
			confirmSettings.IsSkipped = false;
		}, 3);
	}

	/// <summary>
	/// A new player id from the server restarts the search.
	/// </summary>
	void OnNewPlayerId()
	{
		OnStartSearchClick();
	}

	/// <summary>
	/// Removes the objects listed for the win view, plays the win view and notifies RateMeDialog.
	/// </summary>
	void InitWinPvpState()
	{
		foreach (var go in winScreenHidden)
			if (go != null)
				Destroy(go);
		this.winLoseSettings.Win();
		RateMeDialog.Victory();
	}

	void InitLosePvpState()
	{
		foreach (var go in loseScreenHidden)
			if (go != null)
				Destroy(go);
		this.winLoseSettings.Lose();
	}

	/// <summary>
	/// Registers this screen as ILoadingPvP (unregistered in OnDestroy), removes the leftover
	/// result views and starts the ping loop.
	/// </summary>
	void InitStartPvpState()
	{
		Match3.Game.Interface.Register<Match3.Game.Interfaces.ILoadingPvP>(this);

		confirmSettings.SetButtonsEnabled(false);

		this.winLoseSettings.Destroy();

		foreach (var go in winScreenHidden)
			if (go != null)
				Destroy(go);

		foreach (var go in loseScreenHidden)
			if (go != null)
				Destroy(go);

		StartCoroutine(this.PingRoutine(this));
	}

	/// <summary>
	/// Polls each frame until no switch is running and the current state is LoadingPvP, then starts
	/// the search and marks the first-PvP tutorial as shown.
	/// </summary>
	IEnumerator ClickBattleOnStart()
	{
		while(StateManager.IsSwitching || StateManager.CurrentState != StateManager.State.LoadingPvP)
			yield return null;

		OnStartSearchClick();
		if (StateManager.CurrentState == StateManager.State.LoadingPvP && !TutorialTriggers.IsShowed(TutorialTriggers.TutorialType.FirstPvP))
		{
			TutorialTriggers.Showed(TutorialTriggers.TutorialType.FirstPvP);
			TutorialHub.SetShowed(Local.PlayerProgress.GameActivities.Activity.PvP);
		}
	}

	/// <summary>
	/// The auto-search is skipped when returning from BattleRewardPvP. Any leftover session is
	/// halted. The profile is reloaded only on a fresh entry, since showVs is true only for win or
	/// lose. Win and lose go on to the result view below, while draw and other states return early.
	/// </summary>
	protected override void Awake()
	{
		if (StateManager.LastState != StateManager.State.BattleRewardPvP)
			StartCoroutine(ClickBattleOnStart());

		base.Awake();

		if (Session.Instance != null)
			Session.Instance.Halt();

		this.confirmSettings.IsFirstSearch = true;
		UI.BattleReward.BattleRewardScreen.IsLastBattleWin = StateManager.CurrentState == StateManager.State.WinPvP;

		var showVs = StateManager.CurrentState == StateManager.State.WinPvP ||
			StateManager.CurrentState == StateManager.State.LosePvP;

		if (playerSquad != null)
		{
			if (!showVs)
				SingletonMonoBehaviour<Local.ManagerCaller>.Instance.LoadProfile();
			playerSquad.Build(Local.PlayerProgress.Instance, showVs);
		}

		switch (StateManager.CurrentState)
		{
			case StateManager.State.WinPvP:
				InitWinPvpState();
				HAPClient.ClientBase<HAPClient.PvP.ClientPvP>.Instance.ClearSession();
                break;

            case StateManager.State.LosePvP:
                InitLosePvpState();
                HAPClient.ClientBase<HAPClient.PvP.ClientPvP>.Instance.ClearSession();
                break;

			case StateManager.State.DrawPVP:
				ShowSorryWindow(false);
				InitStartPvpState();
				HAPClient.ClientBase<HAPClient.PvP.ClientPvP>.Instance.ClearSession();
				return;  // to prevent of setting result battle view

			default:
				InitStartPvpState();
				return;  // to prevent of setting result battle view
		}

		// Result view: hides listed objects, sets the result panel and rebuilds the enemy squad
		// from GameOnline.LastEnemy in versus mode when both exist.
		foreach (var go in resultScreenHidden)
			if (go != null)
				Destroy(go);
		panelSettings.SetResult();
		if (enemySquad != null && GameOnline.LastEnemy != null)
		{
			Debug.LogWarningF("[RPG-5112][LoadingPvP](Awake) - enemySquad.Build(name: \"{0}\", grade: \"{1}\")", GameOnline.LastEnemy.Name, GameOnline.LastEnemy.GradesCollected);
			enemySquad.Build(GameOnline.LastEnemy, showVs);
		}
		else
		{
			Debug.LogWarning("[RPG-5112][LoadingPvP](Awake) - ignore enemySquad.Build");
		}
	}

	/// <summary>
	/// Deferred to the end of the frame; skipped while the tutorial panel is shown or when
	/// showCondition, checked at show time, is false. isSorry picks the connection-lost-sorry view
	/// over the no-connection view, and onClose runs when the window closes.
	/// </summary>
	void ShowSorryWindow(bool isSorry = false, Action onClose = null, Func<bool> showCondition = null)
	{
		Coroutiner.InvokeAtEndOfFrame(() => {
			if (TutorialPanel.IsShowed)
				return;
			
			bool condition = showCondition == null || showCondition();
			if(condition)
			{
				var window = Instantiate(UI.WindowPrefabs.Instance.noConnectionWindowPrefab);
				if(isSorry)
					window.ShowConnectionLostSorry(false);
				else
					window.ShowNoConnection();

				if(onClose != null)
					window.Closed += () => onClose();
			}
		}, 3);
	}

	void OnDestroy()
	{
		Match3.Game.Interface.Unregister<Match3.Game.Interfaces.ILoadingPvP>(this);
	}

	/// <summary>
	/// Idle does nothing. Loop rotates each wheel by direction × speed / perimetr degrees per
	/// second, so speed 100 with perimetr 50 gives 2 degrees per second. It also presses Click once
	/// the panel animator reaches "open button" while the last connection succeeded. Start and End
	/// scale the same rate by their curve at elapsed over length, then hand over to Loop or Idle.
	/// </summary>
	void Update()
	{
		switch (this.wheelsState)
		{
			case LoadingPvP.WheelsState.Idle:
				break;
			case LoadingPvP.WheelsState.Loop:
				foreach (var wheel in wheelsSettings.wheels)
				{
					if (wheel.transform != null
						&& wheel.perimetr > 0.0f)
						wheel.transform.Rotate(0, 0, wheel.direction * Time.deltaTime * wheelsSettings.speed / wheel.perimetr);
				}
				if (panelSettings.animator != null)
				{
					if(panelSettings.animator.GetCurrentAnimatorStateInfo(0).shortNameHash == Animator.StringToHash("open button")
						&& HAPClient.Progress.ClientProgress.Instance.IsLastConnectionSuccess)
					{
						panelSettings.Set(UI.PvpLoading.ViewSettings.PanelSettings.Bool.Click);
						Debug.Log("Click performed");
					}
				}
				break;
			case LoadingPvP.WheelsState.Start:
				// A missing curve or zero length skips straight to Loop in the same frame.
				if (wheelsSettings.curveStart == null || wheelsSettings.startAnimationLength <= 0.0f)
				{
					SetWheelsState(LoadingPvP.WheelsState.Loop);
					goto case LoadingPvP.WheelsState.Loop;
				}
				// Example: with a 2 s start length and 0.5 s elapsed, the curve is read at 0.25.
				var fractionStart = wheelsSettings.curveStart.Evaluate((wheelsTime += Time.deltaTime) / wheelsSettings.startAnimationLength);
				foreach (var wheel in wheelsSettings.wheels)
				{
					if (wheel.transform != null
						&& wheel.perimetr > 0.0f)
						wheel.transform.Rotate(0, 0, wheel.direction * Time.deltaTime * wheelsSettings.speed / wheel.perimetr * fractionStart);
				}
				if (wheelsTime >= wheelsSettings.startAnimationLength)
					SetWheelsState(LoadingPvP.WheelsState.Loop);
				break;
			case LoadingPvP.WheelsState.End:
				// A missing curve or zero length stops the wheels in the same frame.
				if (wheelsSettings.curveEnd == null || wheelsSettings.endAnimationLength <= 0.0f)
				{
					SetWheelsState(LoadingPvP.WheelsState.Idle);
					goto case LoadingPvP.WheelsState.Idle;
				}
				var fractionEnd = wheelsSettings.curveEnd.Evaluate((wheelsTime += Time.deltaTime) / wheelsSettings.endAnimationLength);
				foreach (var wheel in wheelsSettings.wheels)
				{
					if (wheel.transform != null
						&& wheel.perimetr > 0.0f)
						wheel.transform.Rotate(0, 0, wheel.direction * Time.deltaTime * wheelsSettings.speed / wheel.perimetr * fractionEnd);
				}
				if (wheelsTime >= wheelsSettings.endAnimationLength)
					SetWheelsState(LoadingPvP.WheelsState.Idle);
				break;
		}
	}
	/// <summary>
	/// Hashes each listed name and returns the first whose hash matches, or "---" when none does.
	/// </summary>
	string HashToString(int hash)
	{
		return new[]{
			"searching",
			"hide searching panel",
			"show enemy squad",
			"show searching panel again",
			"hide enemy squad",
			"wait for state loading",
			"show searcing panel",
			"searching",
			"open button",
			"close button",
			"result screen"
		}.FirstOrDefault(state => hash == Animator.StringToHash(state)) ?? "---";
	}

	/// <summary>
	/// Reserves lives by lowering both Lives and LifesTimerLimit by PvpActivationCostLifes; the
	/// lowered limit is what GiveBackPlayerLifes checks.
	/// </summary>
	void GetPlayerLifes()
	{
		int lifesCost = Game.Settings.PlayerSettings.Instance.PvpActivationCostLifes;
		Local.PlayerProgress.Instance.Lifes -= lifesCost;
		Local.PlayerProgress.Instance.LifesTimerLimit = Game.Settings.PlayerSettings.Instance.MaxLifes - lifesCost;
		Local.PlayerProgress.Instance.FixateLifesTimerIfIsEmpty();
		Local.PlayerProgress.Instance.Save();
	}

	/// <summary>
	/// Returns lives only while LifesTimerLimit differs from MaxLifes, and restoring the limit
	/// makes repeat calls do nothing. Example: MaxLifes 5, cost 1: reserving sets the limit to 4,
	/// giving back adds 1 life and restores 5, and a second call changes nothing.
	/// </summary>
	public static void GiveBackPlayerLifes()
	{
		if (Local.PlayerProgress.Instance.LifesTimerLimit != Game.Settings.PlayerSettings.Instance.MaxLifes)
		{
			Local.PlayerProgress.Instance.Lifes += Game.Settings.PlayerSettings.Instance.PvpActivationCostLifes;
			Local.PlayerProgress.Instance.LifesTimerLimit = Game.Settings.PlayerSettings.Instance.MaxLifes;
			Local.PlayerProgress.Instance.Save();
		}
	}

	void GoToState(StateManager.State state)
	{
		StateManager.SetState(state, false);
	}

	/// <summary>
	/// Keeps the order Start before Loop and End before Idle: asking for Loop from Idle or End
	/// becomes Start, and asking for Idle from Start or Loop becomes End, each with wheelsTime
	/// reset. Asking for the current state changes nothing, so a running phase is not restarted.
	/// </summary>
	void SetWheelsState(LoadingPvP.WheelsState state)
	{
		if (wheelsState == state)
			return;
		switch (state)
		{
			case LoadingPvP.WheelsState.Idle:
				if (wheelsState != LoadingPvP.WheelsState.End)
				{
					state = LoadingPvP.WheelsState.End;
					wheelsTime = 0.0f;
				}
				break;
			case LoadingPvP.WheelsState.Loop:
				if (wheelsState != LoadingPvP.WheelsState.Start)
				{
					state = LoadingPvP.WheelsState.Start;
					wheelsTime = 0.0f;
				}
				break;
			case LoadingPvP.WheelsState.Start:
			case LoadingPvP.WheelsState.End:
				wheelsTime = 0.0f;
				break;
		}
		wheelsState = state;
	}
	enum WheelsState
	{
		Idle,
		Start,
		Loop,
		End,
	}

	/// <summary>
	/// Every 10 seconds while searching or holding a found enemy, sends a ping that needs a
	/// response; other times it waits without pinging.
	/// </summary>
	System.Collections.IEnumerator PingRoutine(LoadingPvP screen)
	{
		while (screen != null)
		{
			yield return new WaitForSeconds(10f);

			if (this.isSearching || this.isEnemyFound)
				HAPClient.Progress.ClientProgress.Instance.Ping().NeedResponse = true;
		}
	}

	#region ISystemMessagesReceiver
	void HAPClient.ISystemMessagesReceiver.ReceivedEngineeringWorks()
	{ }

	void HAPClient.ISystemMessagesReceiver.ReceivedWrongMessage()
	{ }

	void HAPClient.ISystemMessagesReceiver.ReceivedWrongPacket()
	{ }

	/// <summary>
	/// Only the goodbye and invalid-player-id messages reset the screen; the empty handlers above
	/// ignore theirs.
	/// </summary>
	void HAPClient.ISystemMessagesReceiver.ReceivedSayGoodbyeMessage()
	{
		SetInitialState();
	}

	void HAPClient.ISystemMessagesReceiver.ReceivedInvalidPlayerId()
	{
		SetInitialState();
	}

	void HAPClient.ISystemMessagesReceiver.ReceivedNewPlayerId(string playerId)
	{
		OnNewPlayerId();
	}

	void HAPClient.ISystemMessagesReceiver.ReceivedNewClientVersion(string newClientVersion)
	{ }
	#endregion

	#region OnApplicationPause
	/// <summary>
	/// On resume it pings the server and, with an enemy found, locks the back button again after
	/// half a second.
	/// </summary>
	private void OnApplicationPause(bool isPause)
	{
		if (!isPause)
			HAPClient.Progress.ClientProgress.Instance.Ping().NeedResponse = true;

		if (!isPause && isEnemyFound)
			StartCoroutine(this.BackButtonEnabledSwitchAfterDelay());
	}

	IEnumerator BackButtonEnabledSwitchAfterDelay()
	{
		yield return new WaitForSeconds(0.5f);
		SetBackButtonEnabled(false);
	}
	#endregion
}
