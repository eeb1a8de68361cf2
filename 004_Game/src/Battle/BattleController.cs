/*
 * Runs one battle at a time and tells listeners through static events when a battle is requested,
 * started or ended. A battle exists exactly while the game field is non-null. Offline battles
 * start at once. Online ones are created here but raise OnBattleStart only when
 * ApproveOnlineBattleStartRequest is called. While an online battle runs, a loss of authorization
 * ends it and returns to the hub. BattleEnd is the single teardown path: it drops the
 * authorization handler, notifies listeners, halts the game and clears it.
 */
using System;
using System.Runtime.CompilerServices;
using Base;
using Match3.Game.Interfaces;
using Match3.Mechanics.Common;
using Match3.Mechanics.Field;
using UnityEngine;
using Tools.DotNet;
using Privilia.Unity;
using Match3.Game;
using Elsarex.Framework;
using RalsalorElsarexConversion;
using Base.Strings;
using System.Collections;
using System.Collections.Generic;

namespace Battle
{
	public class BattleController : ControllerSingletonAbstract<BattleController>, IBaseInterface, IBattleController
	{
		public enum Mode
		{
			PvE,
			PvP,
			FakePvP
		}

		public static event Action<Mode> BattleRequested = delegate {};
		public static event Action OnBattleStart = delegate {};
		public static event Action OnBattleEnd = delegate {};

		public bool IsInBattle
		{
			get
			{
				return this.game != null;
			}
		}

		private Game game;
		private IEnumerator screenSwitchWaiter;

		/// <summary>
		/// BattleRequested fires before the mode is checked, so listeners hear even requests that
		/// are then refused. PvE always returns true; the online modes return what
		/// StartOnlineBattle decides.
		/// </summary>
		public bool BattleStart(Mode mode)
		{
			BattleRequested(mode);
			switch(mode)
			{
				case Mode.PvE:
				StartOfflineBattle();
				return true;

				case Mode.PvP:
				case Mode.FakePvP:
				return this.StartOnlineBattle(mode);
			}
			return false;
		}
		/// <summary>
		/// With no game this only logs when a Game.Instance still exists, then returns without
		/// raising OnBattleEnd. Listeners get OnBattleEnd while the game is still set and not yet
		/// halted.
		/// </summary>
		public void BattleEnd()
		{
			if(this.game == null)
			{
				if(Game.Instance != null)
					Debug.LogWarningFormat("BattleController::BattleEnd: game is NULL, but Game.Instance not NULL");
				return;
			}
			
			Network.OnAuthorizedChanged -= NetworkOnAuthorizedStateChanged;
			OnBattleEnd();
			this.game.Halt();
			this.game = null;
		}
		public void ApproveOnlineBattleStartRequest()
		{
			OnBattleStart();
		}
		/// <summary>
		/// Ends the pending battle and, after one second, moves to the hub unless the state is
		/// already Hub.
		/// </summary>
		public void DenyOnlineBattleStartRequest()
		{
			if(this.game == null)
				return;
			this.BattleEnd();
			Coroutiner.StartCoroutine(GoToHub());
		}
		/// <summary>
		/// Acts only during the Battle status. Online PvP reports the give-up to the server, fake
		/// PvP starts waiting for the server before sending its end envelope, and an offline game
		/// surrenders the local player directly.
		/// </summary>
		public void GiveUpCurrentGame()
		{
			if(this.game == null || game.Status != Game.GameStatus.Battle)
				return;
			if(this.game is GameOnlinePvP)
				new SGiveUpEnvelope().Send();
			else if(this.game is GameOnlineFakePvP)
			{
				(this.game as GameOnlineFakePvP).StartWaitServer();
				new SFakeEndPvPEnvelope(false, true).Send();
			}
			else
				this.game.PlayerSurrendered(this.game.Player);
		}
		
		protected override void Awake()
		{
			base.Awake();
			Interface.Register<IBattleController>(this);
		}
		protected override void OnDestroy()
		{
			base.OnDestroy();
			Interface.Unregister<IBattleController>(this);
		}

		private IEnumerator GoToHub()
		{
			yield return new WaitForSeconds(1);
			if(StateManager.CurrentState != StateManager.State.Hub)
				StateManager.SetState(StateManager.State.Hub);
		}

		/// <summary>
		/// Refuses when not authorized or when an offline game is running. Any earlier
		/// screen-switch waiter is stopped first, so at most one waiter is tracked in
		/// screenSwitchWaiter.
		/// </summary>
		private bool StartOnlineBattle(Mode mode)
		{
			if(!Network.Authorized || this.game is GameOffline)
				return false;
			Network.OnAuthorizedChanged += NetworkOnAuthorizedStateChanged;
			switch(mode)
			{
				case Mode.PvP:this.game = new GameOnlinePvP(); break;
				case Mode.FakePvP:this.game = new GameOnlineFakePvP(); break;
			}
			if(screenSwitchWaiter != null)
			{
				Coroutiner.StopCoroutine(screenSwitchWaiter);
				screenSwitchWaiter = null;
			}
			Coroutiner.StartCoroutine(screenSwitchWaiter = WaitScreenSwitchAndStartPvP());
			return true;
		}
		/// <summary>
		/// Polls once per frame until StateManager stops switching, then clears its own handle.
		/// </summary>
		IEnumerator WaitScreenSwitchAndStartPvP()
		{
			while(StateManager.IsSwitching)
			{
				yield return null;
			}
			screenSwitchWaiter = null;
		}
		private void NetworkOnAuthorizedStateChanged(bool authorized)
		{
			if(!authorized && this.IsInBattle && this.game is GameOnline)
			{
				BattleEnd();
				StateManager.SetState(StateManager.State.Hub);
			}
		}
		private void StartOfflineBattle()
		{
			this.game = new GameOffline();
			OnBattleStart();
		}
	}
}
