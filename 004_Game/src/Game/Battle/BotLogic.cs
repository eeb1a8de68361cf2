/*
 * Drives a computer-controlled player in a match-3 battle. SimpleLogic asks FindMoves for every
 * adjacent swap on the session field and scores each one with the private MoveInfo. MoveInfo
 * simulates the runes the swap would destroy, including bonus and super chains and, optionally,
 * cascades on a copied field. SimpleLogic then either taps the chosen cells or stores the move in
 * ComputedMove. ActivateAbilities separately taps heroes whose abilities can be cast. Every
 * coroutine re-reads Session.Instance after each yield and clears info.logic when the session is
 * gone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Common;
using Game.Settings;
using Match3;
using Match3.Common;
using Match3.Field;
using Match3.Game;
using Match3.Game.Interfaces;
using Match3.Mechanics;
using Match3.Runes;
using UnityEngine;
using WaitForSeconds = Match3.WaitForSeconds;
using Random = Match3.Random;
using RuneBonusBomb = Match3.Runes.RuneBonusBomb;
using BombSettings = Game.Settings.RuneBonusBomb;

namespace Game.Battle
{
	public static class BotLogic
	{
		/// <summary>
		/// Per-bot state handed to the coroutines; player receives the simulated taps, and logic
		/// holds the running coroutine, which these coroutines set to null when the session
		/// disappears.
		/// </summary>
		public sealed class BotInfo
		{
			/// <summary>
			/// Public result type that carries only the swap endpoints, so callers can read a
			/// computed move without the private scoring class.
			/// </summary>
			public class MoveInfo
			{
				internal MoveInfo(Cell from, Cell to)
				{
					From = from;
					To   = to;
				}

				public Cell From { get; private set; }

				public Cell To { get; private set; }
			}

			public Player player;

			public IEnumerator logic;
			/// <summary>
			/// Set only while a parametrized ability waits for its second tap on an enemy hero, and
			/// reset to null right after that tap.
			/// </summary>
			public Hero        selectedHero;
			public Hero[]      squad;

			public HeroClass squadColor;

			/// <summary>
			/// Reset to null at the start of each SimpleLogic run and filled only when autoControl
			/// is false and a move was found.
			/// </summary>
			public MoveInfo ComputedMove { get; internal set; }

			/// <summary>
			/// Taps go through the explicit IPlayer implementation; with no player assigned the
			/// call does nothing.
			/// </summary>
			public void TapOnCell(Cell cell)
			{
				if (player != null)
					((IPlayer)player).TapOnCell(cell);
			}

			public void TapOnHero(Hero hero)
			{
				if (player != null)
				{
					Debug.MoveLog.Add($"{player} tap on hero {hero}");
					((IPlayer)player).TapOnHero(hero);
				}
			}
		}

		/// <summary>
		/// Repeatedly picks a random own hero whose active ability is ready and taps it. Each hero
		/// may cast at most twice per run of this coroutine, and the loop ends once no hero
		/// qualifies.
		/// </summary>
		private static IEnumerator ActivateAbilities(BotInfo info)
		{
			var animQueue = Interface.Get<IAnimationsQueue>();

			var heroes      = new List<Hero>(info.squad.Length);
			// Casts per hero during this run; a value of 2 retires the hero, and a hero with no
			// valid targets is set straight to 2.
			var activations = new Dictionary<Hero, int>(heroes.Capacity);

			while (true)
			{
				heroes.Clear();

				// Repeated after every wait because the session can end while the coroutine is
				// suspended.
				if (Session.Instance == null)
				{
					info.logic = null;
					yield break;
				}

				// Casts only when more than 3 seconds remain; e.g. Duration 60 and Time 58 leave 2
				// seconds, no hero is collected and the loop breaks.
				if (Session.Instance.GameTimer.Duration - Session.Instance.GameTimer.Time > 3f)
				{
					for (int i = 0, iend = info.squad.Length; i < iend; ++i)
					{
						var hero = info.squad[i];
						// A hero is eligible only if it has an ability with mechanics, enough
						// mana, and no active cooldown or block.
						if (hero == null || hero.AbilityActive == null || hero.AbilityActive.Mechanics == null || hero.Mana < hero.AbilityActive.ManaCost || hero.AbilityActive.Mechanics.OnCoolDown || hero.AbilityActive.Mechanics.OnBlock)
							continue;

						if (!activations.ContainsKey(hero))
							activations.Add(hero, 0);

						if (activations[hero] < 2)
							heroes.Add(hero);
					}
				}

				if (heroes.Count > 0)
				{
					if (Session.Instance == null)
					{
						info.logic = null;
						yield break;
					}

					var enemy = Session.Instance.GetEnemyOf(info.player);
					var activeHero = heroes[Random.Range(0, heroes.Count)];

					// A targeted ability needs at least one living enemy hero; without one the
					// hero is retired and the eligible list is rebuilt.
					if (activeHero.IsActiveAbilityParametrized)
					{
						var hasTargets = false;
						for (int i = 0; i < enemy.Squad.Length; ++i)
							if (enemy.Squad[i] != null)
							{
								hasTargets = true;
								break;
							}

						if (!hasTargets)
						{
							activations[activeHero] = 2;
							continue;
						}
					}

					// Taps wait for the animation queue to empty so they are not issued in the
					// middle of running animations.
					while (!animQueue.AnimationsDone)
						yield return null;

					if (Session.Instance == null)
					{
						info.logic = null;
						yield break;
					}

					// Here the coroutine stops without clearing info.logic, unlike the
					// null-session branches.
					if (Session.Instance.Status != Session.GameStatus.Battle)
						yield break;

					// The first tap selects the hero; a parametrized ability then needs a second
					// tap on an enemy hero, made after a 0.75 second pause.
					info.TapOnHero(activeHero);
					if (activeHero.IsActiveAbilityParametrized)
					{
						info.selectedHero = activeHero;

						yield return Wait(0.75f);
						if (Session.Instance == null)
						{
							info.logic = null;
							yield break;
						}

						// Targets are collected again after the pause rather than reused from the
						// earlier check.
						var targets = new List<Hero>(enemy.Squad.Length);
						foreach (var h in enemy.Squad)
							if (h != null)
								targets.Add(h);

						if (targets.Count == 0)
						{
							info.selectedHero = null;
							activations[activeHero] = 2;
							continue;
						}

						Hero target = targets[Random.Range(0, targets.Count)];

						if (Session.Instance.Status != Session.GameStatus.Battle)
							yield break;

						info.TapOnHero(target);
						info.selectedHero = null;

						// A randomised pause from Wait() before the next cast.
						yield return WaitForAbilities();
					}

					// The activation is counted and the loop runs again, so eligibility is
					// re-evaluated against the new mana values.
					++activations[activeHero];
					continue;
				}

				break;
			}
		}

		/// <summary>
		/// With findBestMove, the highest-scoring candidate by IsBetterThan wins; otherwise a
		/// random candidate is drawn, preferring beneficial ones. With autoControl, the bot waits,
		/// plays the move or surrenders when none exists. Without it, the bot only stores
		/// ComputedMove, and cascade simulation is turned on.
		/// </summary>
		public static IEnumerator SimpleLogic(BotInfo info, bool findBestMove = true, bool autoControl = true)
		{
			info.ComputedMove = null;

			// Union of the enemy squad's class flags, used as the third weighting tier in
			// IsBetterThan.
			var enemyColor = HeroClass.None;

			var enemy = Session.Instance.GetEnemyOf(info.player);
			if (enemy != null)
				foreach (var h in enemy.Squad)
					if (h != null)
						enemyColor |= h.Class;

			var animQueue = Interface.Get<IAnimationsQueue>();

			if (autoControl)
				yield return Wait(1.5f);

			var classPriority = HeroClass.None;
			var classes       = HeroClass.None;

			// Only heroes still short of mana count: damage abilities put their class in the
			// priority tier, all others in the normal tier.
			foreach (var hero in info.squad)
			{
				if (hero != null && hero.AbilityActive != null && hero.AbilityActive.ManaCost > hero.Mana)
				{
					if (hero.AbilityActive.IsDamage)
						classPriority |= hero.Class;
					else
						classes |= hero.Class;
				}
			}

			// With no non-damage hero short of mana, the damage classes drop to the normal tier;
			// e.g. a single damage hero lacking mana gets weight 3 instead of 4.
			if (classes == HeroClass.None)
			{
				classes       = classPriority;
				classPriority = HeroClass.None;
			}

			MoveInfo move = null;
			// Number of own heroes per class, keyed by every HeroClass value; used to scale the
			// mana from combinations of unneeded colours.
			var heroes = new Dictionary<HeroClass, int>();
			foreach (var c in (HeroClass[])Enum.GetValues(typeof(HeroClass)))
				heroes.Add(c, 0);

			foreach (var hero in info.squad)
				if (hero != null)
					heroes[hero.Class]++;


			// FindMoves yields candidates one at a time, and each loop below yields null per
			// candidate, spreading the search across frames.
			var findMoves = FindMoves(classPriority | classes, heroes, !autoControl);
			if (findBestMove)
			{
				while (findMoves.MoveNext())
				{
					var anotherMove = findMoves.Current as MoveInfo;
					if (anotherMove != null && anotherMove.IsBetterThan(move, classPriority, classes, enemyColor))
						move = anotherMove;

					yield return null;
				}
			}
			else
			{
				// Once the first beneficial move appears, the list is cleared and keeps only
				// beneficial moves; before that every move is kept.
				var moves     = new List<MoveInfo>(50);
				var beneficial = false;

				while (findMoves.MoveNext())
				{
					var anotherMove = findMoves.Current as MoveInfo;
					if (anotherMove != null)
					{
						if (anotherMove.Beneficial)
						{
							if (!beneficial)
							{
								beneficial = true;
								moves.Clear();
							}

							moves.Add(anotherMove);
						}
						else if (!beneficial)
							moves.Add(anotherMove);
					}

					yield return null;
				}

				if (moves.Count > 0)
					move = moves[Random.Range(0, moves.Count)];
			}

			if (autoControl)
			{
				while (!animQueue.AnimationsDone)
					yield return null;
			}

			if (Session.Instance == null)
			{
				info.logic = null;
				yield break;
			}

			if (Session.Instance == null || Session.Instance.Status != Session.GameStatus.Battle)
			{
				info.logic = null;
				yield break;
			}

			// Two cell taps perform the swap; if they throw, the exception is logged together with
			// the move and the field. Finding no move makes the bot surrender.
			if (autoControl)
			{
				if (move != null)
				{
					try
					{
						info.TapOnCell(move.From);
						info.TapOnCell(move.To);
					}
					catch (Exception e)
					{
						Debug.LogErrorF("Произошла ошибка при попытке сделать ход:\n{0}\nход из {1} в {2}\n{3}", e, move.From, move.To, Session.Instance.Field);
					}
				}
				else
					Session.Instance.PlayerSurrendered(info.player);
			}
			else if (move != null)
			{
				// The private scoring object is copied into the public MoveInfo type exposed by
				// BotInfo.
				info.ComputedMove = new BotInfo.MoveInfo(move.From, move.To);
			}
		}

		/// <summary>
		/// An enumerator that keeps running while func returns false and finishes once it returns
		/// true or when func is null; Current is always false.
		/// </summary>
		internal class WaitEnumerator : IEnumerator
		{
			private Func<bool> func;
			public WaitEnumerator(Func<bool> func)
			{
				this.func = func;
			}

			object IEnumerator.Current { get { return false; } }

			bool IEnumerator.MoveNext()
			{
				return func != null && !func();
			}
			void IEnumerator.Reset()
			{ }
		}

		/// <summary>
		/// Simulates one swap and scores it. Destroyed holds points per class and TotalDestroyed
		/// holds raw cells. One constructor handles ordinary swaps from detected combinations, the
		/// other handles swaps that involve bonus or super runes.
		/// </summary>
		private sealed class MoveInfo
		{
			public MoveInfo(Cell from, Cell to, List<Combination> combinations, List<Cell> sentencedCells, HeroClass classes, Dictionary<HeroClass, int> heroes, bool avalance)
			{
				Initialize(from, to, classes, heroes);

				CalculateDestruction(Session.Instance.Field, combinations, sentencedCells, out var destroyed, out var ignoreMana);

				// The move is beneficial when any of its combinations has a class the squad still
				// needs mana for.
				foreach (var c in combinations)
					if (classes.Contains(c.Class))
					{
						Beneficial = true;
						break;
					}

				if (avalance)
					CalculateAvalance(Session.Instance.Field, destroyed, ignoreMana);
			}

			public MoveInfo(Cell from, Cell to, HeroClass classes, Dictionary<HeroClass, int> heroes, bool avalance)
			{
				Initialize(from, to, classes, heroes);

				CalculateDestruction(Session.Instance.Field, from, to, out var destroyed, out var ignoreMana);

				if (avalance)
					CalculateAvalance(Session.Instance.Field, destroyed, ignoreMana);
			}

			public Cell From { get; private set; }

			public Cell To { get; private set; }

			/// <summary>
			/// Points rather than counts: 5 per destroyed rune of a needed class, 1 per None cell,
			/// plus the non-colour combination mana.
			/// </summary>
			public Dictionary<HeroClass, int> Destroyed { get; private set; }

			/// <summary>
			/// Every marked cell adds one here regardless of class; IsBetterThan uses this only to
			/// break ties.
			/// </summary>
			public int TotalDestroyed { get; private set; }

			public bool Beneficial { get; private set; }

			private HeroClass                 Classes { get; set; }
			private Dictionary<HeroClass, int> Heroes  { get; set; }

			/// <summary>
			/// Weights each class's points by 4 for the priority tier, 3 for the normal tier, 2 for
			/// enemy colours and 1 otherwise. E.g. 10 priority points give a=40, while another
			/// move's 15 normal points give b=45, so this returns false. A null rival always loses,
			/// and a full tie keeps the earlier move.
			/// </summary>
			public bool IsBetterThan(MoveInfo another, HeroClass classPriority, HeroClass classes, HeroClass enemyClasses)
			{
				if (another == null)
					return true;

				var a = 0;
				var b = 0;

				var hc = (HeroClass[])Enum.GetValues(typeof(HeroClass));
				foreach (var c in hc)
					if (classPriority.Contains(c))
					{
						a += Destroyed[c]         * 4;
						b += another.Destroyed[c] * 4;
					}
					else if (classes.Contains(c))
					{
						a += Destroyed[c]         * 3;
						b += another.Destroyed[c] * 3;
					}
					else if (enemyClasses.Contains(c))
					{
						a += Destroyed[c]         * 2;
						b += another.Destroyed[c] * 2;
					}
					else
					{
						a += Destroyed[c];
						b += another.Destroyed[c];
					}

				if (a == b)
					return TotalDestroyed > another.TotalDestroyed;

				return a > b;
			}

			/// <summary>
			/// Every HeroClass value gets a zero entry so AddDestroyed and IsBetterThan can index
			/// Destroyed directly.
			/// </summary>
			private void Initialize(Cell from, Cell to, HeroClass classes, Dictionary<HeroClass, int> heroes)
			{
				From           = from;
				To             = to;
				Destroyed      = new Dictionary<HeroClass, int>();
				TotalDestroyed = 0;
				Classes        = classes;
				Heroes         = heroes;

				var hc = (HeroClass[])Enum.GetValues(typeof(HeroClass));
				foreach (var c in hc)
					Destroyed.Add(c, 0);
			}

			/// <summary>
			/// Runs two passes. The first credits mana for combinations of unneeded colours and
			/// marks their cells in ignoreMana so they earn no class points. It also pre-marks the
			/// centres of bonus-creating combinations so the cell loop skips them. The second pass
			/// destroys the cells, then removes each such centre and simulates the bonus it
			/// creates.
			/// </summary>
			private void CalculateDestruction(Field field, List<Combination> combinations, List<Cell> sentencedCells, out HashSet<Cell> destroyed, out HashSet<Cell> ignoreMana)
			{
				destroyed  = new HashSet<Cell>();
				ignoreMana = new HashSet<Cell>();

				for (int i = 0, iend = combinations.Count; i < iend; ++i)
				{
					var combination = combinations[i];
					if (combination == null)
						continue;

					// Each class outside Classes, All excepted, gets NonColorCombinationMana times
					// its own hero count; with that setting at 2 and two Green heroes, Green gains
					// 4.
					if ((Classes & combination.Class) == 0)
					{
						var hc = (HeroClass[])Enum.GetValues(typeof(HeroClass));
						foreach (var c in hc)
							if ((Classes & c) == 0 && c != HeroClass.All)
								Destroyed[c] += PlayerSettings.Instance.NonColorCombinationMana * Heroes[c];

						foreach (var cell in combination.Cells)
							if (cell != null && !cell.IsEmpty && !ignoreMana.Contains(cell))
								ignoreMana.Add(cell);
					}

					switch (combination.Type)
					{
						case CombinationType.BonusLine:
						case CombinationType.BonusBomb:
						case CombinationType.Super:
							destroyed.Add(combination.Center);
							break;
					}
				}

				for (int i = 0, iend = combinations.Count; i < iend; ++i)
				{
					var combination = combinations[i];
					if (combination == null)
						continue;

					foreach (var cell in combination.Cells)
						if (cell != null && !cell.IsEmpty)
							CalculateDestruction(field, cell, destroyed, ignoreMana);

					CalculateDestruction(field, combination.Center, destroyed, ignoreMana, true);

					switch (combination.Type)
					{
						case CombinationType.Super:
							destroyed.Remove(combination.Center);
							CalculateDestructionForSuper(field, combination.Center, destroyed, combination.Class, ignoreMana);
							break;

						case CombinationType.BonusLine:
							destroyed.Remove(combination.Center);
							// A horizontal combination produces a vertical line effect at its
							// centre, and the other way round.
							if (combination.Axis == Axis.Horizontal)
								CalculateDestructionForVertical(field, combination.Center, destroyed, ignoreMana);
							else
								CalculateDestructionForHorizontal(field, combination.Center, destroyed, ignoreMana);
							break;

						case CombinationType.BonusBomb:
							destroyed.Remove(combination.Center);
							CalculateDestructionForBomb(field, combination.Center, destroyed, ignoreMana);
							break;
					}
				}

				// Sentenced cells are destroyed with their bonuses allowed to fire.
				if (sentencedCells != null)
					for (int i = 0, iend = sentencedCells.Count; i < iend; ++i)
						CalculateDestruction(field, sentencedCells[i], destroyed, ignoreMana, true);
			}

			/// <summary>
			/// Handles four cases: super with super, super with bonus, bonus with bonus, and super
			/// with a coloured rune. A bonus swapped with a plain rune matches none of these, so it
			/// scores nothing here.
			/// </summary>
			private void CalculateDestruction(Field field, Cell from, Cell to, out HashSet<Cell> destroyed, out HashSet<Cell> ignoreMana)
			{
				destroyed  = new HashSet<Cell>();
				ignoreMana = new HashSet<Cell>();

				if (from.IsSuper && to.IsSuper)
					CalculateDestructionSuperCombo(field, from, to, destroyed, ignoreMana);
				else if (from.IsSuper && to.IsBonus || from.IsBonus && to.IsSuper)
					CalculateDestructionSuperBonusCombo(field, from.IsSuper ? from : to, from.IsSuper ? to : from, destroyed, ignoreMana);
				else if (from.IsBonus && to.IsBonus)
					CalculateDestructionBonusCombo(field, from, to, destroyed, ignoreMana);
				else if (from.IsSuper && to.HasColor || from.HasColor && to.IsSuper)
					CalculateDestructionForSuper(field, from.IsSuper ? from : to, destroyed, from.IsSuper ? to.Class : from.Class, ignoreMana);
			}

			/// <summary>
			/// Both supers score under None, then every non-empty cell is destroyed with bonus
			/// activation turned off.
			/// </summary>
			private void CalculateDestructionSuperCombo(Field field, Cell from, Cell to, HashSet<Cell> destroyed, HashSet<Cell> ignoreMana)
			{
				destroyed.Add(from);
				destroyed.Add(to);
				AddDestroyed(HeroClass.None);
				AddDestroyed(HeroClass.None);
				TotalDestroyed += 2;

				field.ForEachNotEmptyCell(cell => { CalculateDestruction(field, cell, destroyed, ignoreMana, false); });
			}

			/// <summary>
			/// Here to is always the bonus. A bomb explodes on every coloured rune of its class; a
			/// line fires on each such rune, vertical for the 1st, horizontal for the 2nd, and so
			/// on.
			/// </summary>
			private void CalculateDestructionSuperBonusCombo(Field field, Cell from, Cell to, HashSet<Cell> destroyed, HashSet<Cell> ignoreMana)
			{
				destroyed.Add(from);
				destroyed.Add(to);
				AddDestroyed(HeroClass.None);
				AddDestroyed(to.Class);
				TotalDestroyed += 2;

				if (to.Rune is RuneBonusBomb)
					field.ForEachRune<RuneColored>(rune => { CalculateDestructionForBomb(field, rune.Cell, destroyed, ignoreMana); }, to.Class);
				else
				{
					var runeNumber = 0;
					field.ForEachRune<RuneColored>(rune =>
					{
						if (((runeNumber = runeNumber + 1) % 2) == 0)
							CalculateDestructionForHorizontal(field, rune.Cell, destroyed, ignoreMana);
						else
							CalculateDestructionForVertical(field, rune.Cell, destroyed, ignoreMana);
					}, to.Class);
				}
			}

			/// <summary>
			/// Radius and axis come from the pair: bomb with bomb sums the radii (1 and 2 give 3),
			/// bomb with line uses the bomb's radius on both axes, and line with line uses both
			/// axes at radius 0. The effect is centred on to.
			/// </summary>
			private void CalculateDestructionBonusCombo(Field field, Cell from, Cell to, HashSet<Cell> destroyed, HashSet<Cell> ignoreMana)
			{
				destroyed.Add(from);
				destroyed.Add(to);
				AddDestroyed(from.Class);
				AddDestroyed(to.Class);
				TotalDestroyed += 2;

				var axis   = Axis.None;
				var radius = 0;

				if (from.Rune is RuneBonusBomb)
				{
					if (to.Rune is RuneBonusBomb)
						radius = (from.Rune as RuneBonusBomb).Radius + (to.Rune as RuneBonusBomb).Radius;
					else if (to.Rune is RuneBonusLine)
					{
						radius = (from.Rune as RuneBonusBomb).Radius;
						axis   = Axis.Both;
					}
				}
				else if (from.Rune is RuneBonusLine)
				{
					if (to.Rune is RuneBonusBomb)
					{
						radius = (to.Rune as RuneBonusBomb).Radius;
						axis   = Axis.Both;
					}
					else if (to.Rune is RuneBonusLine)
						axis = Axis.Both;
				}

				field.ForEachRune(to, axis, radius, rune => { CalculateDestruction(field, rune.Cell, destroyed, ignoreMana); });
			}

			/// <summary>
			/// Each cell is counted once because it is added to destroyed before any chained bonus
			/// runs, which also stops recursive chains from looping. Class points are skipped for
			/// ignoreMana cells, but TotalDestroyed always grows.
			/// </summary>
			private void CalculateDestruction(Field field, Cell cell, HashSet<Cell> destroyed, HashSet<Cell> ignoreMana, bool allowBonusActivation = true)
			{
				if (destroyed.Contains(cell))
					return;

				destroyed.Add(cell);
				if (allowBonusActivation && cell.IsBonus)
				{
					if (cell.Rune is RuneBonusLine)
					{
						if ((cell.Rune as RuneBonusLine).Axis == Axis.Horizontal)
							CalculateDestructionForHorizontal(field, cell, destroyed, ignoreMana);
						else
							CalculateDestructionForVertical(field, cell, destroyed, ignoreMana);
					}
					else if (cell.Rune is RuneBonusBomb)
						CalculateDestructionForBomb(field, cell, destroyed, ignoreMana);
				}

				if (!ignoreMana.Contains(cell))
					AddDestroyed(cell.Class);

				TotalDestroyed++;
			}

			/// <summary>
			/// A super rune met along the row is triggered with the class of the line's own cell
			/// instead of being destroyed plainly.
			/// </summary>
			private void CalculateDestructionForHorizontal(Field field, Cell cell, HashSet<Cell> destroyed, HashSet<Cell> ignoreMana)
			{
				for (int x = 0, xend = field.Width; x < xend; ++x)
				{
					var c = field.GetCell(x, cell.Y);
					if (c == null || c.IsEmpty)
						continue;

					if (c.IsSuper)
						CalculateDestructionForSuper(field, c, destroyed, cell.Class, ignoreMana);
					else
						CalculateDestruction(field, c, destroyed, ignoreMana);
				}
			}

			private void CalculateDestructionForVertical(Field field, Cell cell, HashSet<Cell> destroyed, HashSet<Cell> ignoreMana)
			{
				for (int y = 0, yend = field.Height; y < yend; ++y)
				{
					var c = field.GetCell(cell.X, y);
					if (c == null || c.IsEmpty)
						continue;

					if (c.IsSuper)
						CalculateDestructionForSuper(field, c, destroyed, cell.Class, ignoreMana);
					else
						CalculateDestruction(field, c, destroyed, ignoreMana);
				}
			}

			private void CalculateDestructionForBomb(Field field, Cell cell, HashSet<Cell> destroyed, HashSet<Cell> ignoreMana)
			{
				// A cell without a bomb rune, such as a coloured rune hit by a super-bomb combo,
				// uses the default radius from settings.
				var radius = cell.Rune is RuneBonusBomb ? (cell.Rune as RuneBonusBomb).Radius : BombSettings.Instance.Radius;
				field.ForEachRune(cell, Axis.None, radius, rune =>
				{
					if (rune is RuneSuper)
						CalculateDestructionForSuper(field, rune.Cell, destroyed, cell.Class, ignoreMana);
					else
						CalculateDestruction(field, rune.Cell, destroyed, ignoreMana);
				});
			}

			/// <summary>
			/// With HeroClass.All, the colour with the median rune count is chosen, and equal
			/// counts are bumped to the next free key. E.g. Red 5, Blue 3, Green 5 give keys 3, 5
			/// and 6 when Red is enumerated before Green, so index 1 picks Red.
			/// </summary>
			private void CalculateDestructionForSuper(Field field, Cell cell, HashSet<Cell> destroyed, HeroClass heroClass, HashSet<Cell> ignoreMana)
			{
				if (destroyed.Contains(cell))
					return;

				destroyed.Add(cell);
				TotalDestroyed++;

				if (heroClass == HeroClass.All)
				{
					var dict = new SortedList<int, HeroClass>();
					foreach (HeroClass c in Enum.GetValues(typeof(HeroClass)))
						if (c != HeroClass.All && c != HeroClass.None)
						{
							int key = field.RunesCount(c, false);
							while (dict.ContainsKey(key))
								key++;

							dict.Add(key, c);
						}

					heroClass = dict[dict.Keys[dict.Count / 2]];
				}

				field.ForEachRune<RuneColored>(rune => { CalculateDestruction(field, rune.Cell, destroyed, ignoreMana); }, heroClass);
			}

			/// <summary>
			/// Copies the field, removes the destroyed runes and pulls each empty cell's nearest
			/// non-empty rune above down into it. It then detects new combinations and recurses
			/// while any appear, adding their points to the same totals.
			/// </summary>
			private void CalculateAvalance(Field gameField, HashSet<Cell> destroyed, HashSet<Cell> ignoreMana)
			{
				var field = new Field(gameField.Width, gameField.Height, gameField.Tutorial);
				field.Generate(gameField);

				foreach (var cell in destroyed)
					if (cell.Field == gameField)
						field.Destroy(field.GetCell(cell.X, cell.Y));

				foreach (var cell in field.Cells)
				{
					if (cell.IsEmpty)
					{
						for (var c = cell.Above; c != null; c = c.Above)
						{
							if (!c.IsEmpty)
							{
								field.SwapRunes(cell, c);
								break;
							}
						}
					}
				}

				field.Mechanics.Detect(out var combinations, out var sentencedCells);
				if (combinations.Count > 0)
				{
					CalculateDestruction(field, combinations, sentencedCells, out destroyed, out ignoreMana);
					CalculateAvalance(field, destroyed, ignoreMana);
				}
			}

			/// <summary>
			/// None adds 1, a class intersecting Classes adds 5, and any other class adds nothing.
			/// </summary>
			private void AddDestroyed(HeroClass heroClass)
			{
				if (heroClass == HeroClass.None)
					Destroyed[HeroClass.None]++;
				else if (Classes.Intersects(heroClass))
					Destroyed[heroClass] += 5;
			}
		}

		/// <summary>
		/// Swaps involving bonus or super runes are scored in both orders, because the bonus combo
		/// is centred on to. Plain swaps are tried on the live field itself: runes are swapped,
		/// wild runes are set to All for detection, then reset to None and swapped back.
		/// </summary>
		private static void GetMoves(Cell from, Cell to, ref List<MoveInfo> moves, HeroClass classes, Dictionary<HeroClass, int> heroes, bool avalance)
		{
			if (Session.Instance == null)
				return;

			if (from.IsSuper || from.IsBonus || to.IsSuper || to.IsBonus)
			{
				moves.Add(new MoveInfo(from, to, classes, heroes, avalance));
				moves.Add(new MoveInfo(to, from, classes, heroes, avalance));
			}
			else
			{
				// The swap back and the wild reset run after the try/catch, so the live field is
				// restored even when detection throws.
				Session.Instance.Field.SwapRunes(from, to);

				if (from.Rune is RuneWild)
					(from.Rune as RuneWild).Class = HeroClass.All;

				if (to.Rune is RuneWild)
					(to.Rune as RuneWild).Class = HeroClass.All;

				try
				{
					if (Session.Instance.Match3.Detect(out var combinations, out var sentencedCells))
						moves.Add(new MoveInfo(from, to, combinations, sentencedCells, classes, heroes, avalance));
				}
				catch (Exception e)
				{
					Debug.LogWarningF("Произошла ошибка в логике бота при определении комбинаций:{0}", e);
				}

				if (from.Rune is RuneWild)
					(from.Rune as RuneWild).Class = HeroClass.None;

				if (to.Rune is RuneWild)
					(to.Rune as RuneWild).Class = HeroClass.None;

				Session.Instance.Field.SwapRunes(from, to);
			}
		}

		/// <summary>
		/// Visits rows bottom to top and columns left to right, pairing each non-empty cell only
		/// with its Above and Right neighbours so each adjacent pair is tried once. A pair that
		/// throws is logged and skipped.
		/// </summary>
		private static IEnumerator FindMoves(HeroClass classes, Dictionary<HeroClass, int> heroes, bool avalance)
		{
			var field = Session.Instance.Field;
			foreach (var cellY in field.FromBottomToTop)
			{
				foreach (var cellX in field.FromLeftToRight)
				{
					var from = field.GetCell(cellX, cellY);

					if (from == null || from.IsEmpty)
						continue;

					var moves = new List<MoveInfo>();
					try
					{
						if (from.Above != null && !from.Above.IsEmpty)
							GetMoves(from, from.Above, ref moves, classes, heroes, avalance);
					}
					catch (Exception e)
					{
						Debug.LogErrorF("Произошла ошибка в логике бота при рассчете хода:\n{0}\nХод из {1} в {2}\n{3}", e, from, from.Above, field);
						moves.Clear();
					}

					foreach (var move in moves)
						yield return move;

					moves.Clear();

					try
					{
						if (from.Right != null && !from.Right.IsEmpty)
							GetMoves(from, from.Right, ref moves, classes, heroes, avalance);
					}
					catch (Exception e)
					{
						Debug.LogErrorF("Произошла ошибка в логике бота при рассчете хода:\n{0}\nХод из {1} в {2}\n{3}", e, from, from.Right, field);
						moves.Clear();
					}

					foreach (var move in moves)
						yield return move;
				}
			}
		}

		private static WaitForSeconds WaitForAbilities()
		{
			return Wait();
		}

		/// <summary>
		/// Online play waits a fixed 1 second. Offline, e.g. Random.value 0.5 with NormalizedTime
		/// 0.25 gives 1 × 0.5 + 2.5 = 3 seconds, while NormalizedTime 0.75 gives 1 × -0.5 + 2.5 = 2
		/// seconds.
		/// </summary>
		private static WaitForSeconds Wait()
		{
			var online = Session.Instance is GameOnline;
			var time   = online ? 1f : (Random.value * 2f) * (1f - (Session.Instance.GameTimer.NormalizedTime * 2f)) + 2.5f;
			return new WaitForSeconds(time);
		}

		private static WaitForSeconds Wait(float time)
		{
			return new WaitForSeconds(time);
		}
	}
}
