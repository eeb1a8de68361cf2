/*
 * Turns match-3 board events into damage and applies damage and healing to the session's two
 * players. The constructor subscribes to combination and destroy events, and Halt removes both
 * handlers and clears the singleton slot. Both event handlers count cells, scale the count, and
 * pass it to Hit, which aims at the opponent of whoever's turn it is. Add(DamageInfo) applies the
 * initiator's attack modifiers when the info is mutable, then the target's defence modifiers, then
 * lowers health unless the target is in god mode. Both Add overloads finish by sending the info
 * through Actions.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Common;
using Match3.Common;
using Match3.Events;
using Match3.Field;
using Match3.Mechanics;
using Match3.Runes;

namespace Game.Battle
{
	public sealed class HealthManager : SingletonBehaviour<HealthManager>
	{
		/// <summary>
		/// Every constructed instance adds its own handlers, so Halt must be called before a
		/// replacement is made or both instances would react to each event.
		/// </summary>
		public HealthManager()
		{
			Actions.OnCombination += OnCombination;
			Actions.OnDestroy += OnDestroy;
		}

		public void Halt()
		{
			Actions.OnDestroy -= OnDestroy;
			Actions.OnCombination -= OnCombination;
			// This is the static SingletonBehaviour.Destroy, which clears Instance only when it
			// still points at this object.
			Destroy(this);
		}

		public enum DamageType
		{
			BaseDamage,
			AdditionalDamage,
			AbilityDamage,
			Weapon
		}

		public enum HealType
		{
			Heal,
			BlockDamage,
			Indemnification
		}

		private enum ClassDamageType
		{
			Add,
			Mul
		}

		public abstract class Info<T>
		{
			/// <summary>
			/// A null hero list becomes an empty list, so Heroes is never null. Initiator and
			/// Target are looked up in the Session when the info is constructed.
			/// </summary>
			protected Info(T type, int value, Session.PlayerType initiatorPlayer, Session.PlayerType targetPlayer, bool isMutable = true, List<Hero> heroes = null)
			{
				Action = type;
				Value = value;
				InitiatorPlayer = initiatorPlayer;
				TargetPlayer = targetPlayer;
				Heroes = heroes ?? new List<Hero>();
				IsMutable = isMutable;

				Initiator = SingletonBehaviour<Session>.Instance.GetPlayer(initiatorPlayer);
				Target = SingletonBehaviour<Session>.Instance.GetPlayer(targetPlayer);
			}

			public T Action { get; private set; }
			public int Value { get; private set; }
			public Session.PlayerType InitiatorPlayer { get; private set; }
			public Session.PlayerType TargetPlayer { get; private set; }
			public Player Initiator { get; private set; }
			public Player Target { get; private set; }
			public List<Hero> Heroes { get; private set; }
			public bool IsMutable { get; private set; }
		}

		public sealed class DamageInfo : Info<DamageType>
		{
			/// <summary>
			/// Negative damage is clamped to zero, so -5 becomes 0.
			/// </summary>
			public DamageInfo(DamageType damageType, int damage, Session.PlayerType initiatorPlayer, Session.PlayerType targetPlayer, bool isMutable = true, List<Hero> heroes = null)
				: base(damageType, damage > 0 ? damage : 0, initiatorPlayer, targetPlayer, isMutable, heroes)
			{
			}
		}

		public sealed class HealInfo : Info<HealType>
		{
			/// <summary>
			/// Heal is not clamped here. Add(HealInfo) drops any value below 1 instead.
			/// </summary>
			public HealInfo(HealType healType, int heal, Session.PlayerType initiatorPlayer, Session.PlayerType targetPlayer, bool isMutable = true, List<Hero> heroes = null)
				: base(healType, heal, initiatorPlayer, targetPlayer, isMutable, heroes)
			{
			}
		}

		/// <summary>
		/// Nothing in this class assigns it, so it keeps its default value, Add, and OnCombination
		/// sums count and hero attack.
		/// </summary>
		private ClassDamageType classDamage;

		public void Add(DamageInfo info)
		{
			if (info == null || info.TargetPlayer == 0 || info.Value < 0)
			{
				return;
			}

			var target = SingletonBehaviour<Session>.Instance.GetPlayer(info.TargetPlayer);
			var initiator = SingletonBehaviour<Session>.Instance.GetPlayer(info.InitiatorPlayer);
			if (target == null)
			{
				return;
			}

			Debug.LogF("Compute damage (initial damage) - damage = {0}", info.Value);

			var modifyDamage = info.Value;
			// Attack modifiers apply only when the initiator resolves and the info is mutable.
			// Defence modifiers apply in every case.
			if (initiator != null && info.IsMutable)
			{
				modifyDamage = Modifier.Modify(info.Value, initiator.ModifierAttack, initiator.ModifierAttackPersent);
			}

			Debug.LogF("Compute damage (attack modifiers) - damage = {0}", modifyDamage);

			// The info is rebuilt because Value has no public setter. The constructor clamps a
			// negative result to 0, so of the checks that follow, only GodMode can skip the health
			// change.
			info = new DamageInfo(info.Action, Modifier.ModifyInverse(modifyDamage, target.ModifierDefence, target.ModifierDefencePersent), info.InitiatorPlayer, info.TargetPlayer, info.IsMutable, info.Heroes);
			Debug.LogF("Compute damage (defence modifiers) - damage = {0}", info.Value);
			if (info.Value >= 0 && !target.GodMode)
			{
				// This records the damage after attack modifiers and before defence.
				target.LastDamageWithoutDefence = modifyDamage;
				// Damage numbers are shown only when the player is hit by the other side, not when
				// a player damages itself.
				var showNumbers = info.TargetPlayer != info.InitiatorPlayer;
				target.SetHealth(target.Health - info.Value, showNumbers);
				Actions.Send(info);
			}
		}

		public void Add(HealInfo info)
		{
			if (info == null || info.TargetPlayer == 0 || info.Value < 1)
			{
				return;
			}
			// Only Local and Enemy targets change health. The event is still sent for any other
			// non-zero target.
			switch (info.TargetPlayer)
			{
				case Session.PlayerType.Local:
					SingletonBehaviour<Session>.Instance.Player.SetHealth(SingletonBehaviour<Session>.Instance.Player.Health + info.Value, false);
					break;
				case Session.PlayerType.Enemy:
					SingletonBehaviour<Session>.Instance.Enemy.SetHealth(SingletonBehaviour<Session>.Instance.Enemy.Health + info.Value, false);
					break;
			}
			Actions.Send(info);
		}

		/// <summary>
		/// Example: 3 counted cells give 9. Two matching heroes with attack 4 and 5 give 9 more, so
		/// Add mode deals 18 and Mul mode would deal 81. In Mul mode with no matching heroes, the
		/// multiplier falls back to 1.
		/// </summary>
		private void OnCombination(Combination combo)
		{
			var count = GetCount(combo.Cells, combo.Center);
			count = count * count;
			var heroAttack = 0;
			var runeClass = combo.Class;
			var squad = SingletonBehaviour<Session>.Instance.WhoseTurn == Session.PlayerType.Local
				? SingletonBehaviour<Session>.Instance.Player.Squad
				: SingletonBehaviour<Session>.Instance.Enemy.Squad;
			var heroes = new List<Hero>(squad.Length);
			for (int i = 0, n = squad.Length; i < n; i++)
			{
				var hero = squad[i];
				// A hero contributes only if it exists, shares the combination's rune class and
				// can attack. The contributing heroes travel with the damage info.
				if (hero == null || hero.Class != runeClass || !hero.CanAttack)
				{
					continue;
				}
				heroAttack += hero.Attack;
				heroes.Add(hero);
			}
			Hit(classDamage == ClassDamageType.Add ? count + heroAttack : count * (heroAttack > 0 ? heroAttack : 1), heroes);
		}

		private void OnDestroy(Destroy destroy)
		{
			// Null runes become null cells, which GetCount skips. Each counted rune is worth 2, so
			// 4 runes deal 8, with no heroes attached.
			var count = GetCount(destroy.Runes.Select(rune => rune != null ? rune.Cell : null).ToArray(), destroy.Center);
			count = count * 2;
			Hit(count);
		}

		private void Hit(int damage, List<Hero> heroes = null)
		{
			// The attacker is the side whose turn it is and the target is that side's enemy.
			// Mutable is true, so attacker modifiers apply.
			Add(new DamageInfo(DamageType.BaseDamage, damage, SingletonBehaviour<Session>.Instance.WhoseTurn,
				SingletonBehaviour<Session>.Instance.GetEnemyOf(SingletonBehaviour<Session>.Instance.WhoseTurn), true, heroes));
		}

		/// <summary>
		/// Counts the non-null cells, skipping bonus, super and mixture cells, and skipping the
		/// center when it is neither simple nor wild. For example, [null, plain, plain, bonus]
		/// gives 2.
		/// </summary>
		private int GetCount(Cell[] cells, Cell center)
		{
			var count = 0;
			var n = cells.Length;
			for (var i = 0; i < n; i++)
			{
				var cell = cells[i];
				if (cell == null)
				{
					continue;
				}
				if (ReferenceEquals(center, cell) && !cell.IsSimple && !cell.IsWild)
				{
					continue;
				}
				if (cell.IsBonus || cell.IsSuper || cell.IsMixture)
				{
					continue;
				}
				count++;
			}
			return count;
		}
	}
}
