/*
 * Scores the bot's options in a match-3 battle. Each hero gets an ability priority once per battle
 * and a turn priority every turn. Every adjacent swap on the board is simulated to measure how
 * much mana each hero would gain, cascades included. BotInfo runs a turn in this order:
 * FieldInfo.OnTurn first, since HeroInfo.OnTurn reads the per-hero MaxMana it fills; then both
 * sides' heroes; then one weight per hero class built from hero priorities; and last
 * FieldInfo.CalculatePriorities, which turns those weights into a score per move.
 * PlayerInfo.Initialize must run before turns. Intellectuality blends each hero score between a
 * flat 1 and the computed value, and also weights cascade levels.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Random = Match3.Random;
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
		/// Kind of active ability, read from the first effect's BotHelperAbilityType. Heroes
		/// without an active ability, mechanics or effects get Unknown, which leaves their priority
		/// at zero.
		/// </summary>
		public enum HeroAbility
		{
			Unknown
		,	Damage
		,	ManaBuff
		,	ManaDebuff
		,	DamageBuff
		,	DamageDebuff
		,	Shield
		,	Bleeding
		,	Stun
		,	Clean
		,	AddMana
		,	Heal
		}

		public sealed class HeroInfo
		{
			public Hero	hero;
			public HeroClass	@class;
			public HeroAbility	ability;
			public bool	hasWeapon;
			/// <summary>
			/// Per-battle weight set by Initialize. It stays 0 for Unknown, which makes priority 0
			/// as well.
			/// </summary>
			public float	abilityPriority;
			/// <summary>
			/// Per-turn weight set by OnTurn from current health, mana, modifiers and the field's
			/// MaxMana.
			/// </summary>
			public float	turnPriority;

			/// <summary>
			/// Product of turnPriority and abilityPriority; BotInfo keeps the highest value per
			/// hero class.
			/// </summary>
			public float	priority;

			/// <summary>
			/// Captures the class, the ability kind and whether the hero has a weapon attack. Both
			/// scores stay zero until Initialize and OnTurn run.
			/// </summary>
			public HeroInfo(Hero hero)
			{
				this.hero = hero;
				@class = hero.Class;
				ability = hero.AbilityActive != null && hero.AbilityActive.Mechanics != null && hero.AbilityActive.Mechanics.Effects != null && hero.AbilityActive.Mechanics.Effects.Length > 0 ? hero.AbilityActive.Mechanics.Effects[0].BotHelperAbilityType : HeroAbility.Unknown;
				hasWeapon = hero.Info.WeaponAttack > 0;
			}

			/// <summary>
			/// Sets abilityPriority from the make-up of both squads. It is meant to run once per
			/// battle, before OnTurn.
			/// </summary>
			public void	Initialize(PlayerInfo player, PlayerInfo enemy, float intellectuality)
			{
				if (ability == HeroAbility.Unknown)
				{
					return;
				}

				switch (ability)
				{
					default:
					{
						abilityPriority = 0.1f;
						break;
					}

					case HeroAbility.Damage:
					case HeroAbility.Bleeding:
					{
						// Rank among teammates with the same ability. The count includes this
						// hero, so with three Damage heroes the strongest gets 1 - 0/3 = 1, and
						// one with a single stronger ally gets 1 - 1/3 ≈ 0.67.
						abilityPriority = 1.0f - (float)GetIndexOfAbility(this, player) / (float)GetAbilitiesCount(player, ability);
						break;
					}

					case HeroAbility.Stun:
					{
						abilityPriority = 1.0f;
						break;
					}

					case HeroAbility.DamageBuff:
					{
						// Share of allies with Damage or Bleeding abilities. Two such allies in a
						// squad of three give 2/2 = 1; a hero alone in its squad gets 0.
						abilityPriority = player.heroes.Length > 1 ? (float)(GetAbilitiesCount(player, HeroAbility.Damage) + GetAbilitiesCount(player, HeroAbility.Bleeding)) / (float)(player.heroes.Length - 1) : 0.0f;
						break;
					}

					case HeroAbility.ManaBuff:
					case HeroAbility.AddMana:
					{
						// Grows with the number of allies to feed. With a squad of 4 and a
						// MaxSquadSize of 5, this gives 3/5 = 0.6.
						abilityPriority = (float)(player.heroes.Length - 1) / (float)SquadSettings.Instance.MaxSquadSize;
						break;
					}

					case HeroAbility.ManaDebuff:
					{
						abilityPriority = (float)(enemy.heroes.Length - 1) / (float)SquadSettings.Instance.MaxSquadSize;
						break;
					}

					case HeroAbility.DamageDebuff:
					case HeroAbility.Shield:
					case HeroAbility.Heal:
					{
						// Fraction of enemy heroes whose ability deals damage (Damage or
						// Bleeding).
						abilityPriority = (float)(GetAbilitiesCount(enemy, HeroAbility.Damage) + GetAbilitiesCount(enemy, HeroAbility.Bleeding)) / (float)enemy.heroes.Length;
						break;
					}
					case HeroAbility.Clean:
					{
						// Fraction of enemy heroes whose ability is one of the kinds
						// GetBuffersCount counts.
						abilityPriority = (float)GetBuffersCount(enemy) / (float)enemy.heroes.Length;
						break;
					}
				}
				// At intellectuality 0 every hero scores 1; at 1 the computed value is used as is.
				// At 0.5, a value of 0.67 becomes 0.83.
				abilityPriority = Mathf.Lerp(1.0f, abilityPriority, intellectuality);
			}

			/// <summary>
			/// Recomputes turnPriority and then priority. It needs field.MaxMana already filled for
			/// this turn by FieldInfo.OnTurn.
			/// </summary>
			public void	OnTurn(PlayerInfo player, PlayerInfo enemy, FieldInfo field, float intellectuality)
			{
				// Own health over enemy health, or 1 when the enemy has no health left. For
				// example, 800 against 400 gives 2, and 6 once the enemy is under 20% of its
				// maximum.
				var	attackModifierEffect = enemy.player.Health > 0 ? (float)player.player.Health / (float)enemy.player.Health : 1.0f;
				if (enemy.player.NormalizedHealth < 0.2f)
					attackModifierEffect *= 3.0f;

				switch (ability)
				{
					case HeroAbility.Damage:
					{
						// Half the health ratio plus half the sign of the hero's side's damage
						// modifiers (-1, 0 or 1).
						turnPriority = 0.5f * attackModifierEffect + 0.5f * DamageModifier(this, player);
						break;
					}
					case HeroAbility.Bleeding:
					{
						// Scores 0 while a bleed is already on the enemy side; otherwise it is
						// scored exactly like Damage.
						if (HasBuff<BleedingInjuryMechanics>(enemy))
							turnPriority = 0.0f;
						else
							goto case HeroAbility.Damage;
						break;
					}
					case HeroAbility.Stun:
					{
						// Looks only at the first enemy squad hero's BlockTurns.
						turnPriority =	enemy.player.Squad[0].AbilityActive.BlockTurns < 2 ? 1.1f :
										0.0f;
						break;
					}
					case HeroAbility.AddMana:
					{
						// Base 0.8 plus 0.1 for each other ally above 75% mana, so two such allies
						// give 1.0.
						turnPriority = 0.8f;
						foreach (var h in player.heroes)
							if (h != this && h.hero.NormalizedMana > 0.75f)
								turnPriority += 0.1f;
						break;
					}

					case HeroAbility.DamageBuff:
					{
						// Scores 0 while a continuous effect has more than one turn left.
						// Otherwise it is 1.5 times the average normalized mana of the squad's
						// Damage heroes: 0.4 and 0.8 give 0.9.
						if (hero.AbilityActive.Mechanics is ActiveContinuousMechanics && (hero.AbilityActive.Mechanics as ActiveContinuousMechanics).Turns > 1)
							turnPriority = 0.0f;
						else
						{
							var	count = 0;
							var	mana = 0.0f;
							foreach (var h in player.heroes)
								if (h.ability == HeroAbility.Damage)
								{
									count++;
									mana += h.hero.NormalizedMana;
								}

							turnPriority = count < 1 ? 0.0f : 1.5f * (mana / count);
						}
						break;
					}
					
					case HeroAbility.ManaBuff:
					{
						// Scores 0 while its own effect lasts. Otherwise it is 1.25 times the
						// average missing mana of allies that are not ManaBuff heroes: an average
						// mana of 0.2 gives 1.0.
						if (hero.AbilityActive.Mechanics is ActiveContinuousMechanics && (hero.AbilityActive.Mechanics as ActiveContinuousMechanics).Turns > 1)
							turnPriority = 0.0f;
						else
						{
							var	count = 0;
							var	mana = 0.0f;
							foreach (var h in player.heroes)
								if (h.ability != HeroAbility.ManaBuff)
								{
									count++;
									mana += h.hero.NormalizedMana;
								}

							turnPriority = count < 1 ? 0.0f : 1.25f * (1 - mana / count);
						}
						break;
					}
					
					case HeroAbility.ManaDebuff:
					{
						// Same formula as ManaBuff, but averaged over every enemy hero.
						if (hero.AbilityActive.Mechanics is ActiveContinuousMechanics && (hero.AbilityActive.Mechanics as ActiveContinuousMechanics).Turns > 1)
							turnPriority = 0.0f;
						else
						{
							var	count = 0;
							var	mana = 0.0f;
							foreach (var h in enemy.heroes)
							{
								count++;
								mana += h.hero.NormalizedMana;
							}

							turnPriority = count < 1 ? 0.0f : 1.25f * (1 - mana / count);
						}
						break;
					}
					
					case HeroAbility.DamageDebuff:
					{
						// 1.5 times the average mana of enemy Damage heroes, or 0 when the enemy
						// has none.
						if (hero.AbilityActive.Mechanics is ActiveContinuousMechanics && (hero.AbilityActive.Mechanics as ActiveContinuousMechanics).Turns > 1)
							turnPriority = 0.0f;
						else
						{
							var	count = 0;
							var	mana = 0.0f;
							foreach (var h in enemy.heroes)
								if (h.ability == HeroAbility.Damage)
								{
									count++;
									mana += h.hero.NormalizedMana;
								}

							turnPriority = count < 1 ? 0.0f : 1.5f * (mana / count);
						}
						break;
					}

					case HeroAbility.Shield:
					{
						// Scores 1 when a bleed is already on the own side or any enemy Damage or
						// Bleeding hero is past half mana; otherwise 0.
						bool	willBeAttacked = HasBuff<BleedingInjuryMechanics>(player);
						if (!willBeAttacked)
							foreach (var h in enemy.heroes)
								if (h.ability == HeroAbility.Damage || h.ability == HeroAbility.Bleeding)
									if (h.hero.NormalizedMana > 0.5f)
									{
										willBeAttacked = true;
										break;
									}

						turnPriority = willBeAttacked ? 1.0f : 0.0f;
						break;
					}
					
					case HeroAbility.Heal:
					{
						// Zero at full health. Otherwise it rises linearly from 0.15 toward 1: at
						// 40% health, 0.6 * 0.85 + 0.15 = 0.66.
						turnPriority = player.player.Health < player.player.HealthMax ? (1.0f - player.player.NormalizedHealth) * 0.85f + 0.15f : 0.0f;
						break;
					}
					
					case HeroAbility.Clean:
					{
						// Scores 1 when only the own side has negative modifiers, 0.5 when both
						// sides do, and 0 when the own side has none.
						turnPriority =	HasNegatives(player) ?
											(HasNegatives(enemy) ? 0.5f : 1.0f) :
											0.0f
						;
						break;
					}

					default:
					{
						turnPriority = 0.1f;
						break;
					}
				}

				// Heroes whose ability is not Damage but who have a weapon attack gain 0.125, or
				// 0.375 when their side's damage modifiers are net positive.
				if (hasWeapon &&  ability != HeroAbility.Damage)
					turnPriority += 0.125f + 0.25f * Mathf.Max(0.0f, DamageModifier(this, player));

				// Scales by how near the best move would bring the hero to full mana. The move's
				// mana is split across heroes of the same class and rounded up, then added to
				// current mana. With 12 mana, two heroes of the class and 30 of 60 mana, the
				// factor is 1 + (6 + 30)/60 = 1.6.
				if (field.MaxMana.ContainsKey(this))
					turnPriority *= 1.0f + (Mathf.CeilToInt((float)field.MaxMana[this] / (float)GetClassCount(@class, player)) + hero.Mana) / (float)hero.ManaMax;

				turnPriority = Mathf.Lerp(1.0f, turnPriority, intellectuality);

				priority = turnPriority * abilityPriority;
			}

			/// <summary>
			/// Never returns 0 here, because the squad passed in always contains this hero.
			/// </summary>
			private int	GetClassCount(HeroClass @class, PlayerInfo player)
			{
				var	count = 0;
				foreach (var hero in player.heroes)
					if (hero.@class == @class)
						count++;
				return count;
			}

			private int	GetHeroDamage(HeroInfo hero)
			{
				var	damage = hero.hero.Attack;
				if(hero.ability == HeroAbility.Damage)
				{
					var	baseEffect = hero.hero.AbilityActive.Mechanics.Effects[0].BaseEffect;
					var	valueFormula = baseEffect.ValueFormula;
					var	damageFormula = (int)baseEffect.ModifyValue(valueFormula != null ? FormulaManager.GetFormula(valueFormula, hero.hero.Info).ValueInt : 0);
					damage += damageFormula;
				}
				return damage;
			}

			/// <summary>
			/// Counts same-ability teammates whose ability value is strictly higher. That value is
			/// the formula after ModifyValue, plus Attack for Damage heroes. Ties are not counted,
			/// so equal heroes share a rank.
			/// </summary>
			private int	GetIndexOfAbility(HeroInfo hero, PlayerInfo player)
			{
				var	index = 0;

				var	baseEffect = hero.hero.AbilityActive.Mechanics.Effects[0].BaseEffect;
				var	valueFormula = baseEffect.ValueFormula;
				var	damage = (int)baseEffect.ModifyValue(valueFormula != null ? FormulaManager.GetFormula(valueFormula, hero.hero.Info).ValueInt : 0);
				if (hero.ability == HeroAbility.Damage)
					damage += hero.hero.Attack;

				foreach (var h in player.heroes)
				{
					if (h == hero || h.ability != hero.ability)
						continue;

					baseEffect = h.hero.AbilityActive.Mechanics.Effects[0].BaseEffect;
					valueFormula = baseEffect.ValueFormula;
					var	otherDamage = (int)baseEffect.ModifyValue(valueFormula != null ? FormulaManager.GetFormula(valueFormula, h.hero.Info).ValueInt : 0);
					if (h.ability == HeroAbility.Damage)
						otherDamage += h.hero.Attack;
					if (otherDamage > damage)
						index++;
				}

				return index;
			}

			private int	GetAbilitiesCount(PlayerInfo player, HeroAbility ability)
			{
				var	count = 0;
				foreach (var hero in player.heroes)
					if (hero.ability == ability)
						count++;
				return count;
			}
			
			/// <summary>
			/// Counts heroes with ManaBuff, ManaDebuff, DamageBuff, DamageDebuff, Shield or
			/// Bleeding. Damage, Stun, Clean, AddMana, Heal and Unknown are not counted.
			/// </summary>
			private int	GetBuffersCount(PlayerInfo player)
			{
				var	count = 0;
				foreach (var hero in player.heroes)
					switch(hero.ability)
					{
						case HeroAbility.ManaBuff:
						case HeroAbility.ManaDebuff:
						case HeroAbility.DamageBuff:
						case HeroAbility.DamageDebuff:
						case HeroAbility.Shield:
						case HeroAbility.Bleeding:
							count++;
							break;
						default:
							break;
					}
				return count;
			}

			/// <summary>
			/// True when a cancellable of type T sits on the player itself or on any squad hero; it
			/// returns at the first match.
			/// </summary>
			private bool	HasBuff<T>(PlayerInfo player) where T : ICancellable
			{
				var	p = player.player;
				foreach (var cancelable in p.AllCancelable)
					if (cancelable is T)
						return true;
				foreach (var hero in p.Squad)
					foreach (var cancelable in hero.AllCancelable)
						if (cancelable is T)
							return true;
				return false;
			}

			/// <summary>
			/// True if the player's attack or defence modifiers, or any squad hero's damage or
			/// mana-gain modifiers, are below zero.
			/// </summary>
			private bool	HasNegatives(PlayerInfo player)
			{
				var	p = player.player;
				if (p.ModifierAttack < 0 || p.ModifierAttackPersent < 0 || p.ModifierDefence < 0 || p.ModifierDefencePersent < 0)
					return true;

				foreach (var hero in p.Squad)
					if (	hero.ModifierAbilityDamage < 0
						||	hero.ModifierAbilityDamagePersent < 0
						||	hero.ModifierDamage < 0
						||	hero.ModifierDamagePersent < 0
						||	hero.ModifierPeriodicDamage < 0
						||	hero.ModifierPeriodicDamagePersent < 0
						||	hero.ModifierManaGetting < 0
						||	hero.ModifierManaGettingForRunes < 0
						||	hero.ModifierManaGettingForRunesPersent < 0
						||	hero.ModifierManaGettingPersent < 0)
						return true;

				return false;
			}

			/// <summary>
			/// Net direction of damage modifiers: 1 when only positive ones are found, -1 when only
			/// negative ones, 0 when both or neither. It checks the hero first, then the player's
			/// attack modifiers, then the other squad heroes, and stops once both signs have been
			/// seen.
			/// </summary>
			private float	DamageModifier(HeroInfo hero, PlayerInfo player)
			{
				var	hasNegative = false;
				var	hasPositive = false;
				var	h = hero.hero;
				hasNegative = h.ModifierAbilityDamage < 0 || h.ModifierAbilityDamagePersent < 0 || h.ModifierDamage < 0 || h.ModifierDamagePersent < 0 || h.ModifierPeriodicDamage < 0 || h.ModifierPeriodicDamagePersent < 0;
				hasPositive = h.ModifierAbilityDamage > 0 || h.ModifierAbilityDamagePersent > 0 || h.ModifierDamage > 0 || h.ModifierDamagePersent > 0 || h.ModifierPeriodicDamage > 0 || h.ModifierPeriodicDamagePersent > 0;

				if (!hasNegative || !hasPositive)
				{
					var	p = player.player;
					if (p.ModifierAttack < 0 || p.ModifierAttackPersent < 0)
						hasNegative = true;
					if (p.ModifierAttack > 0 || p.ModifierAttackPersent > 0)
						hasPositive = true;

					if (!hasNegative || !hasPositive)
						foreach (var otherHero in p.Squad)
						{
							if (otherHero == hero.hero)
								continue;

							if (otherHero.ModifierAbilityDamage < 0 || otherHero.ModifierAbilityDamagePersent < 0 || otherHero.ModifierDamage < 0 || otherHero.ModifierDamagePersent < 0 || otherHero.ModifierPeriodicDamage < 0 || otherHero.ModifierPeriodicDamagePersent < 0)
								hasNegative = true;
							if (otherHero.ModifierAbilityDamage > 0 || otherHero.ModifierAbilityDamagePersent > 0 || otherHero.ModifierDamage > 0 || otherHero.ModifierDamagePersent > 0 || otherHero.ModifierPeriodicDamage > 0 || otherHero.ModifierPeriodicDamagePersent > 0)
								hasPositive = true;

							if (hasPositive && hasNegative)
								break;
						}
				}

				return hasNegative == hasPositive ? 0.0f : hasPositive ? 1.0f : -1.0f;
			}
		}

		/// <summary>
		/// heroes[i] wraps player.Squad[i], in squad order.
		/// </summary>
		public sealed class PlayerInfo
		{
			public Player player;
			public HeroInfo[] heroes;

			public PlayerInfo(Player player)
			{
				this.player = player;
				heroes = new HeroInfo[player.Squad.Length];
				for (int i = 0, c = heroes.Length; i < c; i++)
					heroes[i] = new HeroInfo(player.Squad[i]);
			}

			/// <summary>
			/// The enemy must already be constructed, because each hero reads both squads.
			/// </summary>
			public void	Initialize(PlayerInfo enemy, float intellectuality)
			{
				foreach (var hero in heroes)
					hero.Initialize(this, enemy, intellectuality);
			}

			public void	OnTurn(PlayerInfo enemy, FieldInfo field, float intellectuality)
			{
				foreach (var hero in heroes)
					hero.OnTurn(this, enemy, field, intellectuality);
			}
		}

		public sealed class BotInfo
		{
			/// <summary>
			/// Moves scoring from flat (0) to fully computed (1). It is also passed as the cascade
			/// weight.
			/// </summary>
			public float	intellectuality = 0.5f;
			public float	adaptability = 0.5f;
			/// <summary>
			/// Chance to surrender on an eligible turn.
			/// </summary>
			public float	surrender;
			/// <summary>
			/// Chance to plan a window of skipped turns.
			/// </summary>
			public float	pass;

			public PlayerInfo	player;
			public PlayerInfo	enemy;

			public FieldInfo	field = new FieldInfo();
			public Dictionary<HeroClass, float>	priorities = new Dictionary<HeroClass, float>();

			/// <summary>
			/// First turn of the pass window, or -1 when none is planned. passCount extends the
			/// window by that many extra turns.
			/// </summary>
			public int	passNum	= -1;
			public int	passCount;
			public int	turn;
			/// <summary>
			/// Surrender is only considered while turn is at or below this value.
			/// </summary>
			public int	surrendTurn = -1;

			/// <summary>
			/// Hero scores need both player and enemy to be set. The pass window and surrender turn
			/// are drawn either way.
			/// </summary>
			public void Initialize()
			{
				if (player != null && enemy != null)
				{
					player.Initialize(enemy, intellectuality);
					enemy.Initialize(player, intellectuality);
				}


				if (Random.value < pass)
				{
					passNum = Random.Range(1, 10);
					// Gives 0 extra turns when one draw exceeds 0.3; otherwise a second draw gives
					// 1 or 2.
					passCount = Random.value > 0.3f ? 0 : Random.value > 0.5f ? 1 : 2;
				}

				surrendTurn = Random.Range(0, 12);
			}

			/// <summary>
			/// The field pass must come first, since it fills the MaxMana that hero OnTurn reads.
			/// Class weights must then be complete before CalculatePriorities indexes them.
			/// </summary>
			public IEnumerator	OnTurn()
			{
				if(player == null || enemy == null)
					yield break;

				// Intellectuality doubles as the cascade visibility.
				var	routine = field.OnTurn(Session.Instance.Field, player, intellectuality);
				while (routine.MoveNext())
					yield return null;

				player.OnTurn(enemy, field, intellectuality);
				enemy.OnTurn(player, field, intellectuality);

				// Every HeroClass value gets an entry, reset to 0 each turn, so any class can be
				// looked up later.
				foreach (HeroClass c in Enum.GetValues(typeof(HeroClass)))
					if (!priorities.ContainsKey(c))
						priorities.Add(c, 0.0f);
					else
						priorities[c] = 0.0f;

				// The own weight for a class is the best priority among own heroes of that class.
				foreach (var hero in player.heroes)
					priorities[hero.@class] = Mathf.Max(priorities[hero.@class], hero.priority);

				var	enemyPriorities = new Dictionary<HeroClass, float>();
				foreach (var hero in enemy.heroes)
				{
					if (!enemyPriorities.ContainsKey(hero.@class))
						enemyPriorities.Add(hero.@class, 0.0f);
					enemyPriorities[hero.@class] = Mathf.Max(enemyPriorities[hero.@class], hero.priority);
				}

				// Enemy weight adds a quarter, then everything is scaled by intellectuality. Own
				// 0.8 and enemy 0.4 at 0.5 give (0.8 + 0.1) * 0.5 = 0.45.
				foreach (HeroClass c in Enum.GetValues(typeof(HeroClass)))
				{
					if (enemyPriorities.ContainsKey(c))
						priorities[c] += enemyPriorities[c] * 0.25f;

					priorities[c] *= intellectuality;
				}

				yield return null;

				field.CalculatePriorities(priorities, intellectuality);
			}
		}

		public sealed class FieldInfo
		{
			/// <summary>
			/// One candidate swap. Mana holds one dictionary per cascade level, where level 0 is
			/// the swap itself. Type holds the strongest combination type of each level that
			/// cleared cells.
			/// </summary>
			public sealed class Move
			{
				private Field	field;
				private PlayerInfo	player;
				/// <summary>
				/// Cells already cleared, so overlapping combinations and bonus blasts never count
				/// a rune twice.
				/// </summary>
				private HashSet<Cell>	destroyed = new HashSet<Cell>();


				/// <summary>
				/// Must be built while the swap is still applied to the board, because the cascade
				/// simulation starts from that state.
				/// </summary>
				public Move(FieldInfo info, PlayerInfo player, Cell from, Cell to, List<Combination> combinations, List<Cell> sentencedCells)
				{
					Initialize(info, player, from, to);
					
					Type = new List<CombinationType>();

					CalculateDestruction(combinations, sentencedCells);
					CalculateAvalance();
				}

				public Cell	From	{ get; private set; }
				public Cell	To	{ get; private set; }
				public List<CombinationType>	Type	{ get; private set; }
				public int	Priority	{ get; set; }
				public List<Dictionary<HeroInfo, int>>	Mana	{ get; private set; }

				private void	Initialize(FieldInfo info, PlayerInfo player, Cell from, Cell to)
				{
					this.field = info.field;
					this.player = player;
					From = from;
					To = to;
					Mana = new List<Dictionary<HeroInfo, int>>();
					AddAvalanceLevel();
				}

				private void	AddAvalanceLevel()
				{
					var	mana = new Dictionary<HeroInfo, int>();
					Mana.Add(mana);

					foreach (var hero in player.heroes)
						mana.Add(hero, 0);
				}

				/// <summary>
				/// Adds mana to the newest level. Runes of a class owned by squad heroes give
				/// ManaPerRune each. Otherwise they give NonColorCombinationMana each, shared among
				/// heroes that can take combo mana. Several receivers each get a share rounded up:
				/// 10 mana across 3 heroes gives 4 each, 12 in total.
				/// </summary>
				private void	AddMana(Combination combination)
				{
					var	mana = Mana[Mana.Count - 1];
					int count = 0;
					List<HeroInfo> heroesList = player.player.GetHeroesFromSquad(combination.Class)
						.Select(hero => player.heroes.FirstOrDefault((h) => h.hero == hero))
						.Where(hero => hero != null)
						.ToList();

					if (heroesList.Count > 0)
					{
						count = combination.Length * PlayerSettings.Instance.ManaPerRune;
					}
					else
					{
						count = combination.Length * PlayerSettings.Instance.NonColorCombinationMana;
						foreach (var heroInfo in player.heroes)
						{
							Hero hero = heroInfo.hero;
							if (hero.CanGetMana && hero.CanGetManaForCombo)
							{
								heroesList.Add(heroInfo);
							}
						}
					}

					count = heroesList.Count < 2 ? count : Mathf.CeilToInt((float)count / (float)heroesList.Count);

					foreach (var hero in heroesList)
						mana[hero] += count;
				}

				/// <summary>
				/// Groups colored runes by class, and classes with an owning hero give ManaPerRune
				/// per rune, split as above. Runes of unowned classes join a pool worth
				/// NonColorCombinationMana each, split among heroes that can take combo mana. None
				/// and All runes add nothing, and an empty list returns at once.
				/// </summary>
				private void	AddMana(List<Rune> runes)
				{
					if (runes.Count < 1)
						return;

					var mana = Mana[Mana.Count - 1];

					var	colors = new Dictionary<HeroClass, int>();
					var	colorless = 0;

					foreach (var rune in runes)
					{
						if (rune.Class != HeroClass.None && rune.Class != HeroClass.All)
						{
							if (colors.ContainsKey(rune.Class))
								colors[rune.Class]++;
							else
								colors.Add(rune.Class, 1);
						}
					}

					foreach (var item in colors)
					{
						if (item.Value > 0)
						{
							List<HeroInfo> heroesList = player.player.GetHeroesFromSquad(item.Key)
								.Select(hero => player.heroes.FirstOrDefault((h) => h.hero == hero))
								.Where(hero => hero != null)
								.ToList();

							if (heroesList.Count < 1)
							{
								colorless += PlayerSettings.Instance.NonColorCombinationMana * item.Value;
								continue;
							}

							var	heroMana = item.Value * PlayerSettings.Instance.ManaPerRune;

							heroMana = heroesList.Count < 2 ? heroMana : Mathf.CeilToInt((float)heroMana / (float)heroesList.Count);

							foreach (var hero in heroesList)
								mana[hero] += heroMana;

						}
					}

					if (colorless > 0)
					{
						List<HeroInfo> heroesList = player.player.Squad
							.Where(hero => hero.CanGetMana && hero.CanGetManaForCombo)
							.Select(hero => player.heroes.FirstOrDefault((h) => h.hero == hero))
							.Where(hero => hero != null)
							.ToList();

						if (heroesList.Count > 0)
						{
							var	heroMana = heroesList.Count < 2 ? colorless : Mathf.CeilToInt((float)colorless / (float)heroesList.Count);
							foreach (var hero in heroesList)
								mana[hero] += heroMana;
						}
					}
				}

				/// <summary>
				/// Handles one level. It records the level's strongest type, then credits mana and
				/// marks cells for combinations and sentenced cells. Bonus blasts run last, so they
				/// skip cells already claimed.
				/// </summary>
				private void	CalculateDestruction(List<Combination> combinations, List<Cell> sentencedCells)
				{
					var	type = CombinationType.Invalid;

					foreach (var combination in combinations)
					{
						if (type < combination.Type)
							type = combination.Type;
						AddMana(combination);

						foreach (var cell in combination.Cells)
							destroyed.Add(cell);
					}

					Type.Add(type);

					AddMana(sentencedCells.Select((cell) => cell.Rune).Where((rune) => rune != null).ToList());
					foreach (var cell in sentencedCells)
					{
						destroyed.Add(cell);
					}

					foreach (var combo in combinations)
						switch (combo.Type)
						{
							case CombinationType.Super:
							{
								CalculateDestructionForSuper(combo.Center, combo.Class);
								break;
							}

							case CombinationType.BonusLine:
							{
								// A horizontal line bonus clears the column through its center; a
								// vertical one clears the row.
								if (combo.Axis == Axis.Horizontal)
									CalculateDestructionForVertical(combo.Center);
								else
									CalculateDestructionForHorizontal(combo.Center);
								break;
							}

							case CombinationType.BonusBomb:
							{
								CalculateDestructionForBomb(combo.Center);
								break;
							}
							default:
								break;
						}
				}

				private void	CalculateDestructionForHorizontal(Cell cell)
				{
					var	runes = new List<Rune>();
					for (int i = 0, c = field.Width; i < c; i++)
					{
						var lineCell = field.GetCell(i, cell.Y);
						if (lineCell != null && !lineCell.IsEmpty && !destroyed.Contains(lineCell))
						{
							runes.Add(lineCell.Rune);
							destroyed.Add(lineCell);
						}
					}
					AddMana(runes);
				}

				private void	CalculateDestructionForVertical(Cell cell)
				{
					var	runes = new List<Rune>();
					for (int i = 0, c = field.Height; i < c; i++)
					{
						var lineCell = field.GetCell(cell.X, i);
						if (lineCell != null && !lineCell.IsEmpty && !destroyed.Contains(lineCell))
						{
							runes.Add(lineCell.Rune);
							destroyed.Add(lineCell);
						}
					}
					AddMana(runes);
				}

				private void	CalculateDestructionForBomb(Cell cell)
				{
					var	runes = new List<Rune>();
					// Radius comes from the bomb rune at the center if there is one, otherwise
					// from the bomb settings.
					var	radius = cell.Rune is Match3.Runes.RuneBonusBomb ? (cell.Rune as Match3.Runes.RuneBonusBomb).Radius : Game.Settings.RuneBonusBomb.Instance.Radius;
					field.ForEachRune(cell, Axis.None, radius, (rune) =>
					{
						if (!destroyed.Contains(rune.Cell))
						{
							runes.Add(rune);
							destroyed.Add(rune.Cell);
						}
					});
					AddMana(runes);
				}

				private void	CalculateDestructionForSuper(Cell cell, HeroClass @class)
				{
					// For class All, picks the class with the median rune count. Equal counts are
					// bumped to the next free key to keep keys unique: counts 5, 5 and 8 become
					// keys 5, 6 and 8, and index 3 / 2 = 1 picks the class keyed 6.
					if (@class == HeroClass.All)
					{
						var	classesByRuneCount = new SortedList<int, HeroClass>();
						foreach (HeroClass c in Enum.GetValues(typeof(HeroClass)))
							if (c != HeroClass.All && c != HeroClass.None)
							{
								int	key = field.RunesCount(c);
								while (classesByRuneCount.ContainsKey(key))
									key++;
								classesByRuneCount.Add(key, c);
							}
						@class = classesByRuneCount[classesByRuneCount.Keys[classesByRuneCount.Count / 2]];
					}
					var	runes = new List<Rune>();
					field.ForEachRune<RuneColored>( (rune) =>
					{
						if (!destroyed.Contains(rune.Cell))
						{
							runes.Add(rune);
							destroyed.Add(rune.Cell);
						}
					}, @class);
					AddMana(runes);
				}

				/// <summary>
				/// Builds a new Field from the current one and removes this level's destroyed
				/// cells. It then drops runes into the gaps, opens a new mana level and recurses
				/// while combinations appear. The level opened last stays all zero once no further
				/// combination is found.
				/// </summary>
				private void	CalculateAvalance()
				{
					var	field = new Field(this.field.Width, this.field.Height, this.field.Tutorial);
					field.Generate(this.field);

					foreach (var cell in destroyed)
						if (cell.Field == this.field)
							field.Destroy(field.GetCell(cell.X, cell.Y));
					
					// Later levels and cell lookups use the new Field.
					this.field = field;

					// Each empty cell takes the rune of the nearest non-empty cell above it.
					foreach (var cell in field.Cells)
						if (cell.IsEmpty)
							for (var above = cell.Above; above != null; above = above.Above)
								if (!above.IsEmpty)
								{
									field.SwapRunes(cell, above);
									break;
								}

					AddAvalanceLevel();

					List<Combination> combinations;
					List<Cell> sentencedCells;
					field.Mechanics.Detect(out combinations, out sentencedCells);

					if (combinations.Count > 0)
					{
						CalculateDestruction(combinations, sentencedCells);
						CalculateAvalance();
					}
				}
			}

			private Field	field;
			private List<Move>	moves = new List<Move>();
			/// <summary>
			/// For each hero, the most mana any single move would give, with cascades weighted.
			/// HeroInfo.OnTurn reads it.
			/// </summary>
			private Dictionary<HeroInfo, int>	maxMana = new Dictionary<HeroInfo, int>();

			/// <summary>
			/// Tries each cell's swap with the cell above and the cell to the right, covering each
			/// adjacent pair once, and yields after every attempt. A failure on one swap is logged
			/// and the scan continues.
			/// </summary>
			public IEnumerator	OnTurn(Field field, PlayerInfo player, float avalanceVisibility)
			{
				this.field = field;
				moves.Clear();
				maxMana.Clear();

				foreach (var y in field.FromBottomToTop)
					foreach (var x in field.FromLeftToRight)
					{
						var	from = field.GetCell(x, y);
						if (from == null || from.IsEmpty)
							continue;

						try
						{
							if (from.Above != null && !from.Above.IsEmpty)
								GetMove(player, from, from.Above);
						}catch(Exception e)
						{
							Debug.LogErrorF("Произошла ошибка в логике бота при рассчете хода:\n{0}\nХод из {1} в {2}\n{3}", e.ToString(), from, from.Above, field);
						}

						yield return null;

						try
						{
							if (from.Right != null && !from.Right.IsEmpty)
								GetMove(player, from, from.Right);
						}catch(Exception e)
						{
							Debug.LogErrorF("Произошла ошибка в логике бота при рассчете хода:\n{0}\nХод из {1} в {2}\n{3}", e.ToString(), from, from.Right, field);
						}

						yield return null;
					}

				// Level k counts with weight avalanceVisibility^k: levels giving 6 and 4 at 0.5
				// sum to 6 + 2 = 8, rounded up.
				foreach (var hero in player.heroes)
				{
					maxMana.Add(hero, 0);

					foreach (var move in moves)
					{
						var	value = 0.0f;
						var	power = 1.0f;
						foreach (var stepMana in move.Mana)
						{
							if (stepMana.ContainsKey(hero))
								value += stepMana[hero] * power;
							power *= avalanceVisibility;
						}

						maxMana[hero] = Mathf.Max(maxMana[hero], Mathf.CeilToInt(value));
					}
					
					yield return null;
				}
			}

			public List<Move>	Moves	{ get { return moves; } }
			public Dictionary<HeroInfo, int>	MaxMana	{ get { return maxMana; } }

			/// <summary>
			/// Every hero class in the squad must have an entry in priorities. Unlike MaxMana, the
			/// weights start at avalanceVisibility, so level k counts v^(k+1).
			/// </summary>
			public void	CalculatePriorities(Dictionary<HeroClass, float> priorities, float avalanceVisibility)
			{
				foreach (var move in moves)
				{
					var	value = 0.0f;
					var power = avalanceVisibility;
					foreach (var mana in move.Mana)
					{
						foreach (var kvp in mana)
							value += kvp.Value * power * priorities[kvp.Key.@class];
						power *= avalanceVisibility;
					}

					// Multiplies by 1 + 0.2 times the first level's type value lerped toward 0. At
					// visibility 0.5, a type with value 2 gives a factor of 1.2.
					move.Priority = Mathf.CeilToInt(value * (1.0f + 0.2f * Mathf.Lerp((float)move.Type[0], 0.0f, avalanceVisibility)));

					// Pulls the score toward the nearest multiple of 3 by 1 - v^2. At 0.5, 11
					// becomes Lerp(12, 11, 0.25) = 11.75, rounded up to 12, so lower visibility
					// makes more moves score equally.
					move.Priority = Mathf.CeilToInt(Mathf.Lerp(Mathf.Round(move.Priority / 3.0f) * 3.0f, (float)move.Priority, avalanceVisibility * avalanceVisibility));
				}
			}

			/// <summary>
			/// Applies the swap on the live board and treats wild runes as class All so they match.
			/// It then detects combinations and records a Move, resets wild runes to None and swaps
			/// back. The catch keeps an exception from skipping that restore.
			/// </summary>
			private void	GetMove(PlayerInfo player, Cell from, Cell to)
			{
				Session.Instance.Field.SwapRunes(from, to);

				if (from.Rune is RuneWild)
					(from.Rune as RuneWild).Class = HeroClass.All;

				if (to.Rune is RuneWild)
					(to.Rune as RuneWild).Class = HeroClass.All;

				try
				{
					List<Combination>	combinations;
					List<Cell>	sentencedCells;
					if (Session.Instance.Match3.Detect(out combinations, out sentencedCells))
						moves.Add(new Move(this, player, from, to, combinations, sentencedCells));
				}
				catch(Exception e)
				{
					Debug.LogWarningF("Произошла ошибка в логике бота при определении комбинаций:{0}",e);
				}

				if (from.Rune is RuneWild)
					(from.Rune as RuneWild).Class = HeroClass.None;

				if (to.Rune is RuneWild)
					(to.Rune as RuneWild).Class = HeroClass.None;

				Session.Instance.Field.SwapRunes(from, to);
			}
		}
	}
}
