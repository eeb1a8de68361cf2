/*
 * Converts match-3 events into damage and applies damage and healing to the two players. The
 * constructor subscribes to combination and destroy actions. Each of these becomes a base-damage
 * hit from the player whose turn it is to that player's enemy. The hit goes through
 * Add(DamageInfo), which scales it by the initiator's attack modifiers, reduces it by the target's
 * defence modifiers, lowers health and broadcasts the final info. Heals go through Add(HealInfo)
 * with no modifiers. The subscriptions last until Halt is called.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Battle
{
    public sealed class HealthManager : SingletonBehaviour<HealthManager>
    {
        private ClassDamageType classDamage;

        public HealthManager()
        {
            Actions.OnCombination += OnCombination;
            Actions.OnDestroy     += OnDestroy;
        }

        /// <summary>
        /// Unsubscribing here is the only teardown, so a replaced instance stays subscribed and
        /// keeps handling events until Halt is called on it.
        /// </summary>
        public void Halt()
        {
            Actions.OnDestroy     -= OnDestroy;
            Actions.OnCombination -= OnCombination;
            // Destroy resolves to the SingletonBehaviour static, which clears Instance only if it
            // still points to this object.
            Destroy(this);
        }

        public void Add(DamageInfo info)
        {
            // Null infos, infos with no target and negative amounts are dropped, but a zero amount
            // still passes.
            if(info == null
            || info.TargetPlayer == Game.PlayerType.None
            || info.Value < 0) return;

            var target = Game.Instance.GetPlayer(info.TargetPlayer);
            var initiator = Game.Instance.GetPlayer(info.InitiatorPlayer);

            if(target == null) return;

            // Attack modifiers apply only when the info is mutable and the initiator resolves. The
            // defence reduction below applies either way.
            var damage = info.IsMutable && initiator != null ? Modifier.Modify(info.Value, initiator.ModifierAttack, initiator.ModifierAttackPersent) : info.Value;
            // Info properties have private setters, so the defended value is stored by rebuilding
            // the info with every other field copied.
            info = new DamageInfo(
                info.Action,
                Modifier.ModifyInverse(damage, target.ModifierDefence, target.ModifierDefencePersent),
                info.InitiatorPlayer,
                info.TargetPlayer,
                info.IsMutable,
                info.Heroes);

            // The defended value can still come out negative, which skips the hit. A god-mode
            // target takes nothing and no action is sent.
            if(info.Value >= 0 && !target.GodMode)
            {
                // Records the value after attack scaling but before defence.
                target.LastDamageWithoutDefence = damage;
                // A self-inflicted hit, where initiator and target are the same player, is flagged
                // as not coming from an opponent.
                var fromOpponent = info.TargetPlayer != info.InitiatorPlayer;
                target.SetHealth(target.Health - info.Value, fromOpponent);
                Actions.Send(info);
            }
        }

        public void Add(HealInfo info)
        {
            // Unlike damage, a heal of zero is ignored, so at least 1 is required.
            if(info == null
            || info.TargetPlayer == Game.PlayerType.None
            || info.Value < 1)
                return;

            // A target other than Local or Enemy changes no health, yet the heal is still sent
            // below.
            switch(info.TargetPlayer)
            {
                case Game.PlayerType.Local:
                    Game.Instance.Player.SetHealth(Game.Instance.Player.Health + info.Value, false);
                    break;
                case Game.PlayerType.Enemy:
                    Game.Instance.Enemy.SetHealth(Game.Instance.Enemy.Health + info.Value, false);
                    break;
            }

            Actions.Send(info);
        }

        #region Callbacks

        private void OnCombination(Match3.Mechanics.Mechanics.Combination combo)
        {
            // Damage is the square of the counted cells, so a four-cell combination gives 16.
            var damage = GetCount(combo.Cells, combo.Center);
                damage *= damage;
                var attack = 0;

            var collectorClass = combo.Class;
            // Only the squad of the side whose turn it is contributes, and within it only heroes
            // of the combination's class that can attack.
            var heroes = Game.Instance.WhoseTurn == Game.PlayerType.Local
                       ? Game.Instance.Player.Squad
                       : Game.Instance.Enemy.Squad;

            var collectedHeroes = new List<Hero>(heroes.Length);

            for(int i = 0, max = heroes.Length; i < max; i++)
            {
                var hero = heroes[i];
                if(hero == null || hero.Class != collectorClass || !hero.CanAttack)
                    continue;

                attack += hero.Attack;
                collectedHeroes.Add(hero);
            }
            // With damage 16 and summed attack 5, Add gives 21 and Mul gives 80. Under Mul, an
            // attack of 0 or less multiplies by 1 and leaves 16.
            Hit(classDamage == ClassDamageType.Add
              ? (damage + attack)
              : damage * (attack <= 0 ? 1 : attack), collectedHeroes);
        }

        private void OnDestroy(Match3.Mechanics.Events.Destroy destroy)
        {
            // Null runes map to null cells, which GetCount skips, and the count is then doubled.
            // Three counted cells give 6 damage, with no heroes attached.
            var damage = GetCount(destroy.Runes.Select(rune => rune == null ? null : rune.Cell).ToArray(), destroy.Center);
                damage *= 2;

            Hit(damage);
        }

        #endregion

        #region Helpers
        private void Hit(int damage, List<Hero> heroes = null)
        {
            Add(new DamageInfo(DamageType.BaseDamage, damage, Game.Instance.WhoseTurn, Game.Instance.GetEnemyOf(Game.Instance.WhoseTurn), true, heroes));
        }

        /// <summary>
        /// Counts non-null cells that are not bonus, super or mixture cells. The centre cell counts
        /// only if it is simple or wild, so five cells whose centre is neither give 4.
        /// </summary>
        private int GetCount(Match3.Mechanics.Field.Cell[] cells, Match3.Mechanics.Field.Cell center)
        {
            int countWithoutCenter = 0;
            foreach (var cell in cells)
                if (cell != null && (!ReferenceEquals(center, cell) || cell.IsSimple || cell.IsWild) && !cell.IsBonus && !cell.IsSuper && !cell.IsMixture)
                    countWithoutCenter++;
            return countWithoutCenter;
        }
        #endregion

        #region Base
        /// <summary>
        /// Base for damage and heal infos. Initiator and Target are resolved from Game.Instance
        /// when the info is built, and Heroes is never null because it defaults to an empty list.
        /// </summary>
        public abstract class Info<T>
        {
            protected Info(T type, int value, Game.PlayerType initiatorPlayer, Game.PlayerType targetPlayer, bool isMutable = true, List<Hero> heroes = null)
            {
                Action          = type;
                Value           = value;
                InitiatorPlayer = initiatorPlayer;
                TargetPlayer    = targetPlayer;
                Heroes          = heroes ?? new List<Hero>();
                IsMutable       = isMutable;

                Initiator = Game.Instance.GetPlayer(initiatorPlayer);
                Target    = Game.Instance.GetPlayer(targetPlayer);
            }

            public T Action { get; private set; }
            public int Value { get; private set; }
            public Game.PlayerType InitiatorPlayer { get; private set; }
            public Game.PlayerType TargetPlayer { get; private set; }
            public Player Initiator { get; private set; }
            public Player Target { get; private set; }
            public List<Hero> Heroes { get; private set; }
            public bool IsMutable { get; private set; }
        }
        #endregion

        #region DamageInfo
        public sealed class DamageInfo : Info<DamageType>
        {
            public DamageInfo(DamageType damageType, int damage, Game.PlayerType initiatorPlayer, Game.PlayerType targetPlayer, bool isMutable = true, List<Hero> heroes = null)
                :base(damageType, damage, initiatorPlayer, targetPlayer, isMutable, heroes) { }
        }
        #endregion

        #region Enums
        private enum ClassDamageType
        {
            Add,
            Mul
        }

        public enum DamageType
        {
            BaseDamage,
            AdditionalDamage,
            AbilityDamage,
            Weapon
        }
        #endregion

        #region HealInfo
        public sealed class HealInfo : Info<HealType>
        {
            public HealInfo(HealType healType, int heal, Game.PlayerType initiatorPlayer, Game.PlayerType targetPlayer, bool isMutable = true, List<Hero> heroes = null)
                :base(healType, heal, initiatorPlayer, targetPlayer, isMutable, heroes) { }
        }

        public enum HealType
        {
            Heal,
            BlockDamage,
            Indemnification
        }
        #endregion
    }
}
