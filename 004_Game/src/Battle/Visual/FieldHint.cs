/*
 * Shows a swipe hint with the tutorial finger along the bot's computed move during the local
 * player's turn. Initialize hooks battle start and rune actions. Battle start takes the player's
 * BotInfo and hooks turn starts. Each Show cancels the running hint and starts a new delayed one.
 * Deinitialize unhooks everything and hides the finger.
 */
using BotLogic;
using Match3.Game;
using Match3.Mechanics.Events;
using UnityEngine;
using System.Collections;
using System;

namespace Battle.Visual
{
	public sealed class FieldHint
	{
		private BotInfo botInfo;
		private IEnumerator coroutine;
		private TutorialFinger finger;
		private bool move;
		private Transform fingerParent;

		/// <summary>
		/// While a tutorial exists, the finger is moved onto the tutorial's layer and canvas. It is
		/// put back on the field's layer and its old parent when the tutorial is destroyed.
		/// </summary>
		public void SetFinger(TutorialFinger finger)
		{
			this.finger = finger;
			if(TutorialInBattle.Instance != null)
			{
				SetLayer(finger.gameObject, TutorialInBattle.Instance.Layer);
				fingerParent = finger.transform.parent;
				finger.transform.SetParent(TutorialInBattle.Instance.Canvas.transform, true);
				TutorialInBattle.Instance.OnDestroyEvent += () =>
				{
					SetLayer(finger.gameObject, FieldVisual.Instance.gameObject.layer);
					finger.transform.SetParent(fingerParent, true);
				};
			}
		}
		public void Initialize()
		{
			BattleController.OnBattleStart += OnBattleStart;
			Actions.OnActionRune += OnActionRune;
		}
		public void Deinitialize()
		{
			if(Game.Instance != null)
				Game.Instance.OnTurnStart -= OnTurnStart;
			Actions.OnActionRune -= OnActionRune;
			BattleController.OnBattleStart -= OnBattleStart;
			this.Hide();
		}

		private void OnBattleStart()
		{
			botInfo = Game.Instance.Player.BotInfo;
			Game.Instance.OnTurnStart += OnTurnStart;
		}
		/// <summary>
		/// Recurses through all descendants so the whole finger hierarchy changes layer.
		/// </summary>
		private void SetLayer(GameObject go, int layer)
		{
			go.layer = layer;
			foreach(Transform child in go.transform)
				SetLayer(child.gameObject, layer);
		}
		private void OnTurnStart(Game.PlayerType obj)
		{
			switch(obj)
			{
				case Game.PlayerType.Local:
				move = false;
				this.Show();
				break;

				default:
				this.Hide();
				break;
			}
		}
		private void OnActionRune(Match3.Mechanics.Events.Rune action)
		{
			if(Game.Instance.WhoseTurn != Game.PlayerType.Local)
				return;
			switch(action.ActionType)
			{
				case Match3.Mechanics.Events.Rune.Type.Select:
				case Match3.Mechanics.Events.Rune.Type.UnSelect:
				this.Show();
				break;

				case Match3.Mechanics.Events.Rune.Type.Move:
				// move is reset at each local turn start. After the tutorial, the first Move
				// leaves move true without a hint and the second shows one. During the tutorial
				// every Move shows it.
				if(move || !Tutorial.IsComplete)
					Show();
				move = !move;
				break;
			}
		}
		private void Show()
		{
			if(botInfo != null)
			{
				// Stopping first keeps at most one hint coroutine in flight.
				Hide();
				Coroutiner.StartCoroutine(coroutine = ShowHint());
			}
		}
		private void Hide()
		{
			if(coroutine != null)
			{
				Coroutiner.StopCoroutine(coroutine);
				coroutine = null;
			}
			if(finger != null)
				finger.Hide(false);
		}
		private IEnumerator ShowHint()
		{
			if(finger != null)
				yield return new WaitForSeconds(Tutorial.IsComplete ? 25 : 1);
			// Checked after the wait because the turn, input state or game may have changed
			// meanwhile.
			if(finger != null && botInfo.ComputedMove != null && Game.Instance != null && Game.Instance.WhoseTurn == Game.PlayerType.Local && Game.Instance.Player.IsInputEnabled && !Game.Instance.Player.WaitForAbilityActivate)
				finger.Swipe(FieldVisual.Instance.GetCellPosition(botInfo.ComputedMove.From), FieldVisual.Instance.GetCellPosition(botInfo.ComputedMove.To), 0.5f, 0.5f, true);
		}
	}
}
