/*
 * Runs one bot turn. It steps BotInfo.OnTurn, picks at random among the moves sharing the top
 * priority, and waits a delay that grows when the chosen move is less obvious than the
 * alternatives. It then passes, surrenders, or taps the move's two cells in random order. The turn
 * counter advances unless no move was found.
 */
using System;
using System.Collections;
using Game.Battle;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ComboType = Match3.Mechanics.CombinationType;
using Random = Match3.Random;
using Time = Match3.Time;
using WaitForSeconds = Match3.WaitForSeconds;
using System.Linq;
using Match3;
using Match3.Common;
using Match3.Field;
using Match3.Mechanics;
using Match3.Runes;
using Game.Settings;
using Game.Common;

namespace Game.Battle
{
	public static partial class BotAdvLogic
	{
		/// <summary>
		/// How easy each combination type is to spot; types not listed count as 0.
		/// </summary>
		private static readonly Dictionary<ComboType, int>	comboObviousness = new Dictionary<ComboType, int>
		{
			{ ComboType.Invalid	, 0 }
		,	{ ComboType.Line3	, 3 }
		,	{ ComboType.BonusLine	, 7 }
		,	{ ComboType.BonusBomb, 6 }
		,	{ ComboType.Super, 11 }
		};

		public static IEnumerator	Logic(BotInfo info)
		{
			var	routine = info.OnTurn();
			// When time runs faster than normal, the whole evaluation runs without yielding.
			while (routine.MoveNext())		
				if (Time.timeScale <= 1.0f)
					yield return null;

			var	moves = new List<FieldInfo.Move>();
			foreach (var move in info.field.Moves)
				if (moves.Count < 1 || moves[0].Priority < move.Priority)
				{
					moves.Clear();
					moves.Add(move);
				}
				else if (moves[0].Priority == move.Priority)
					moves.Add(move);

			if (moves.Count < 1)
				yield break;

			var	selectedMove = moves[Random.Range(0, moves.Count)];

			yield return new WaitForSeconds(GetDelay(info, selectedMove, info.field.Moves));

			if (Time.timeScale <= 1.0f)
				while (Session.Instance.GameTimer.Paused)
					yield return null;

			var	pass = false;

			// The bot passes from passNum through passNum + passCount. After that window, a new
			// one may be planned 1 to 9 turns ahead.
			if (info.passNum > -1 && info.passNum <= info.turn)
				if (info.passNum + info.passCount >= info.turn)
					pass = true;
				else if (Random.value < info.pass)
				{
					info.passNum = info.turn + Random.Range(1, 10);
					info.passCount = Random.value > 0.3f ? 1 : Random.value > 0.5f ? 1 : 3;
				}

			if (!pass)
			{
				var	surrender = false;
				if (info.surrendTurn >= info.turn && selectedMove.Type[0] <= ComboType.Line3 && Random.value < info.surrender)
					if (info.player.player.NormalizedHealth + 0.3f < info.enemy.player.NormalizedHealth || info.player.player.Health < info.enemy.player.Health * 0.4f)
						surrender = true;

				if (surrender)
					Session.Instance.PlayerSurrendered(info.player.player);
				else if (Random.value > 0.5f)
				{
					((IPlayer)info.player.player).TapOnCell(selectedMove.From);
					((IPlayer)info.player.player).TapOnCell(selectedMove.To);
				}
				else
				{
					((IPlayer)info.player.player).TapOnCell(selectedMove.To);
					((IPlayer)info.player.player).TapOnCell(selectedMove.From);
				}
			}
			info.turn++;
		}

		/// <summary>
		/// Compares the chosen move's obviousness, weighted by intellectuality per level, with the
		/// average of the other moves. Equal values at intellectuality 0.5 add 10 * 1 * 0.5 = 5
		/// seconds. The result shrinks toward a fraction of itself as enemy health drops.
		/// </summary>
		private static float	GetDelay(BotInfo info, FieldInfo.Move move, List<FieldInfo.Move> moves)
		{
			var	value = 0.0f;
			var	power = 1.0f;
			foreach (var combo in move.Type)
			{
				value += (comboObviousness.ContainsKey(combo) ? comboObviousness[combo] : 0) * power;
				power *= info.intellectuality;
			}

			var	average = 0.0f;
			foreach (var m in moves)
			{
				if (m == move)
					continue;

				power = 1.0f;
				foreach (var combo in m.Type)
				{
					average += (comboObviousness.ContainsKey(combo) ? comboObviousness[combo] : 0) * power;
					power *= info.intellectuality;
				}
			}

			if (moves.Count > 1)
				average /= moves.Count - 1;

			var	delay = 1.5f + Random.value + Mathf.Lerp(0.0f, 10.0f, average / (value > 0.0f ? value : average) * UnityEngine.Mathf.PingPong(info.intellectuality, 0.75f));

			return Mathf.Lerp(delay * (Mathf.Lerp(0.65f, 0.5f, info.intellectuality) + ((Random.value - 0.5f) * 0.2f)), delay * 1.0f, 1.0f - (1.0f - info.enemy.player.NormalizedHealth) * (1.0f - info.enemy.player.NormalizedHealth));
		}
	}
}
