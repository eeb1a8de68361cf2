/*
 * Runs an online PvP match against a bot opponent whose squad, rune weights and server time come
 * from a start packet, and pauses play whenever the connection or server is unavailable. Turns and
 * moves pass through two coroutines in order: the first waits for the animation queue to drain,
 * the second waits while waitServer is set and sends a restore request if the server address
 * changed. Win and lose packets are stored and only applied while the game is not over. After a
 * reconnect, SyncRoutine replays the offline gap at raised time scale. The constructor subscribes
 * to network events and Halt unsubscribes them.
 */
using System;
using System.Collections;
using Battle.Animations;
using Elsarex.Net.Protocol;
using Local;
using Match3.Game;
using Match3.Game.Interfaces;
using Match3.Game.Utils.Coroutiner;
using Match3.Mechanics;
using Match3.Mechanics.Field;
using Match3.Mechanics.Mechanics.Mechanics;
using UnityEngine;
using Time = Match3.Time;
using Random = Match3.Random;
using Debug = Match3.Debug;

namespace Battle
{
	/// <summary>
	/// Для прибывания всякого хлама со всех ПВП разновидностей
	/// </summary>
	public sealed class GameOnlineFakePvP : GameOnline
	{
		public bool WaitInternet { get; private set; }

		PlayerOnlineBot enemy;
		CYouWin youWinPacket = null;
		CYouLose youLosePacket = null;
		bool waitServer = false;
		long lastServerTime = 0L;
		bool sync = false;
		/// <summary>
		/// Set in ComputeMove and sent once in EndOfTurn, then cleared so the same move is never
		/// sent twice.
		/// </summary>
		SFakeMoveEnvelope lastMove = null;
		string serverAddress;
		/// <summary>
		/// Real time at which the connection was lost; -1 means connected, so the timestamp and the
		/// timer pause happen only on the first loss.
		/// </summary>
		float lastTime = -1f;
		float syncElapsed = 0f;

		public GameOnlineFakePvP(bool useBot) : base(useBot)
		{
			serverAddress = Network.ServerAddress;

			Network.OnConnection += Network_OnConnection;
			Network.OnAuthorizedChanged += Network_OnAuthorizedChanged;

			PlayerProgress.Instance.TakeReward();
			PlayerProgress.Instance.SetEmptyLevelUpInfo();
		}

		public override PlayerEnemy Enemy { get { return enemy; } }

		/// <summary>
		/// Only the first packet builds the enemy; later packets are ignored. Heroes are placed by
		/// squad position, so entries without hero data leave null slots. The starting side is
		/// picked by a coin flip before the server time is stored.
		/// </summary>
		public void OnStartPvP(CFakeStartPvP packet)
		{
			if (enemy == null)
			{
				var heroes = new HeroProgress[packet.enemyHeroes.Count];
				foreach (var heroInfo in packet.enemyHeroes)
					heroes[heroInfo.positionInSquad] = heroInfo.heroData != null ? Manager.DeserializeHero(heroInfo.heroData) : null;
				enemy = new PlayerOnlineBot(new PlayerProgress(0, packet.enemyGrade, packet.enemyRank, 0, 0, packet.enemyName, new SquadProgress(heroes), null, null,
						SingletonBehaviour<Base.PlayerSettings>.Instance.MaxLifes, DateTime.UtcNow, 
						packet.enemyWinstrick));
				enemy.ManaAdditionRandom = manaAdditionRandom;
				Field.SetChances(packet.runeWeights);
				Field.Generate();
				if (Random.value > 0.5f) StartPlayerTurn(); else StartEnemyTurn();
				SetServerTime(packet.serverTime);
			}
		}

		/// <summary>
		/// The win packet is checked first, so if both packets were stored the win is applied.
		/// </summary>
		public void CheckWinLosePackets()
		{
			if (!IsOver)
				if (youWinPacket != null)
				{
					if (youWinPacket.isSurrend)
						PlayerSurrendered(enemy);
					else
						PlayerDie(enemy);
				}
				else
					if (youLosePacket != null)
				{
					if (youLosePacket.isSurrend)
						PlayerSurrendered(Player);
					else
						PlayerDie(Player);
				}
		}

		/// <summary>
		/// While syncing, the wait state is not changed; WaitServer is called only when the flag
		/// actually flips.
		/// </summary>
		public void StartWaitServer()
		{
			if (!sync && !waitServer)
				WaitServer(waitServer = true);
		}

		public void EndWaitServer()
		{
			if (!sync && waitServer)
				WaitServer(waitServer = false);
		}

		public void StartWaitInternet()
		{
			StartWaitServer();
			WaitInternet = true;
			timer.Pause(100500f);
			global::Match3.Game.Utils.Coroutiner.Global.Start(CheckInternetRoutine());
		}

		public void SetServerTime(long serverTime)
		{
			lastServerTime = serverTime;
		}

		/// <summary>
		/// The first call starts SyncRoutine with this delta; calls made while it runs add to the
		/// time still to replay.
		/// </summary>
		public void SyncWithServer(float deltaTime)
		{
			if (sync)
				syncElapsed += deltaTime;
			else
			{
				syncElapsed = deltaTime;
				EndWaitServer();
				sync = true;
				global::Match3.Game.Utils.Coroutiner.Global.Start(SyncRoutine());
			}
				
		}

		public override void Halt()
		{
			base.Halt();
			enemy = null;
			Network.OnConnection -= Network_OnConnection;
			Network.OnAuthorizedChanged -= Network_OnAuthorizedChanged;
		}

		public override void YouWin(CYouWin packet)
		{
			youWinPacket = packet;
			CheckWinLosePackets();
			EndWaitServer();
		}

		public override void YouLose(CYouLose packet)
		{
			youLosePacket = packet;
			CheckWinLosePackets();
			EndWaitServer();
		}

		public void CheckHealthOfPlayers()
		{
			if (Player.Health < 1)
				SendEndPvP(false);
			else
				if (Enemy.Health < 1)
					SendEndPvP(true);
		}

		/// <summary>
		/// While syncing, the result packet is built locally and handed straight to its handler;
		/// otherwise the client waits for the server and asks it to end the match.
		/// </summary>
		private void SendEndPvP(bool win, bool surrend = false)
		{
			if (sync)
			{
				if (win)
				{
					CYouWin msg = new CYouWin();
					msg.exp = 100;
					msg.isSurrend = surrend;
					msg.reward = new Chest();
					CYouWinEnvelope.Handle(msg);
				}
				else {
					CYouLose msg = new CYouLose();
					msg.exp = 0;
					msg.isSurrend = surrend;
					CYouLoseEnvelope.Handle(msg);
				}
				
			}
			else
			{
				StartWaitServer();
				new SFakeEndPvPEnvelope(win, surrend).Send();
			}
		}

		/// <summary>
		/// The action runs only after animations finish and the server wait has cleared, and it is
		/// dropped if the game ended in between.
		/// </summary>
		protected override void OnTurn(Action action)
		{
			if (action == null || gameOver) return;
			timer.Stop();

			global::Match3.Game.Utils.Coroutiner.Global.Start(InvokeAfterAnimationsDone(() => global::Match3.Game.Utils.Coroutiner.Global.Start(InvokeAfterWaitForServer(action))));
		}

		protected override void OnPlayerTurn()
		{
			base.OnPlayerTurn();
			timer.Start(OnPlayerTimeIsOver);
		}

		protected override void OnEnemyTurn()
		{
			base.OnEnemyTurn();
			timer.Start(OnEnemyTimeIsOver);
		}

		protected override void AfterAbilitiesActivation()
		{
			base.AfterAbilitiesActivation();
			CheckWinLosePackets();
		}

		/// <summary>
		/// The recorded move is sent before waiting, so the server gets it before base.EndOfTurn
		/// runs.
		/// </summary>
		protected override void EndOfTurn()
		{
			if (gameOver)
			{
				whoseTurn = PlayerType.None;
				return;
			}

			if (SelectedCell != null)
			{
				Field.Events.Send(global::Match3.Mechanics.Events.Rune.Type.UnSelect, SelectedCell, null);
				SelectedCell = null;
			}

			timer.Stop();
			if (lastMove != null)
			{
				lastMove.Send();
				lastMove = null;
			}

			global::Match3.Game.Utils.Coroutiner.Global.Start(InvokeAfterAnimationsDone(() => global::Match3.Game.Utils.Coroutiner.Global.Start(InvokeAfterWaitForServer(() => base.EndOfTurn()))));
		}

		/// <summary>
		/// Moves computed during sync are replayed ones and are not recorded for sending.
		/// </summary>
		protected override void ComputeMove(MoveInfo move)
		{
			if (move != null && !sync)
				lastMove = new SFakeMoveEnvelope(move.From.X, move.From.Y, GetDirection(move));

			base.ComputeMove(move);
		}

		protected override void OnGameEnd()
		{
			base.OnGameEnd();

			switch (Status)
			{
				// A draw is counted the same way as a win.
				case GameStatus.PlayerWin:
				case GameStatus.Draw:
					PlayerProgress.Instance.WinCount++;
					// MaxWinStreak is set to the incremented streak length directly.
					PlayerProgress.Instance.MaxWinStreak = ++PlayerProgress.Instance.WinstrickLength;
					PlayerProgress.Instance.PvpCount++;
					break;
				case GameStatus.EnemyWin:
					PlayerProgress.Instance.PvpCount++;
					break;
			}
		}

		/// <summary>
		/// When Network.Ready is true, the wait ends and, if a loss time was recorded, the offline
		/// gap is replayed: lost at 100 s and back at 130 s gives SyncWithServer(30). Otherwise the
		/// loss time is kept and the server wait begins.
		/// </summary>
		void Network_OnAuthorizedChanged(bool authorized)
		{
			if (Network.Ready)
			{
				EndWaitServer();
				if (lastTime >= 0f)
				{
					GameTimer.Resume();
					SyncWithServer(UnityEngine.Time.realtimeSinceStartup - lastTime);
					lastTime = -1f;
				}
			}
			else
			{
				if (lastTime < 0f)
				{
					lastTime = UnityEngine.Time.realtimeSinceStartup;
					GameTimer.Pause(100500f);
				}
				StartWaitServer();
			}					
		}

		void Network_OnConnection(bool connected)
		{
			Network_OnAuthorizedChanged(connected);
		}

		/// <summary>
		/// X growing maps to TOP, X shrinking to BOTTOM, then Y growing to RIGHT; every other case,
		/// including an unchanged cell, is LEFT.
		/// </summary>
		MoveDirection GetDirection(MoveInfo move)
		{
			if (move.To.X > move.From.X)
				return MoveDirection.MOVE_DIRECTION_TOP;
			if (move.To.X < move.From.X)
				return MoveDirection.MOVE_DIRECTION_BOTTOM;
			if (move.To.Y > move.From.Y)
				return MoveDirection.MOVE_DIRECTION_RIGHT;
			return MoveDirection.MOVE_DIRECTION_LEFT;
		}

		IEnumerator InvokeAfterAnimationsDone(Action action)
		{
			while (!Interface.Get<IAnimationsQueue>().AnimationsDone)
				yield return null;
			action();
		}
		/// <summary>
		/// Поможем обработать последние пакеты трансляции боя, т.к. с них идёт обновление состояния игры
		/// начало будет, когда пакеты закончатся
		/// </summary>
		/// <param name="action">начинаем или возобнавляем бой</param>
		IEnumerator InvokeAfterWaitForServer(Action action)
		{
			while (waitServer && !gameOver)
			{
				// A changed server address means a reconnect; once the network is ready the new
				// address is stored and the server is asked to restore the match.
				if (serverAddress != Network.ServerAddress)
				{
					yield return null;
					if (Network.Ready)
					{
						serverAddress = Network.ServerAddress;
						new SFakePvPRestoreEnvelope().Send();
					}
				}
				yield return null;
			}
				

			if (!gameOver) action();
		}

		IEnumerator SyncRoutine()
		{
			sync = true;
			Debug.LogErrorF("SyncRoutine({0})", syncElapsed);
			while (syncElapsed > 0f && !gameOver)
			{
				// The scale keeps replay at 20/60 s per frame whatever the frame rate: at 1/30 s
				// per frame the scale is 10, and syncElapsed drops by 1/30 × 10 ≈ 0.33 s.
				Time.timeScale = 20f / (Time.unscaledDeltaTime / (1f / 60f));
				syncElapsed -= Time.unscaledDeltaTime * Time.timeScale;
				// Input stays off during a local turn so the player cannot act while time is sped
				// up.
				if (WhoseTurn == PlayerType.Local)
					Player.IsInputEnabled = false;
				yield return null;
			}
			if (WhoseTurn == PlayerType.Local && !gameOver) Player.IsInputEnabled = true;
			sync = false;
			Time.timeScale = 1f;
		}

		/// <summary>
		/// Repeats a web request until one finishes without error, then resumes the timer, ends the
		/// server wait and pings the server.
		/// </summary>
		IEnumerator CheckInternetRoutine()
		{
			while (WaitInternet)
			{
				using (WWW requestWWW = new WWW("http://google.com"))
				{
					yield return null;

					while (!requestWWW.isDone)
						yield return null;

					if (string.IsNullOrEmpty(requestWWW.error))
						WaitInternet = false;					
				}
			}
			timer.Resume();
			EndWaitServer();
			new SPingEnvelope().Send();
		}
	}
}
