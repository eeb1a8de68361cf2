/*
 * Plays a bot's match-3 turn by trying every adjacent rune swap on the live field, estimating the
 * mana each swap and its cascades would give each hero, and weighting that mana by how much each
 * hero class is wanted this turn. BotInfo.OnTurn sets the order of work. FieldInfo.OnTurn lists
 * the moves and each bot hero's best mana, HeroInfo.OnTurn turns those figures into hero
 * priorities, the best priority per class is collected, and FieldInfo.CalculatePriorities stamps a
 * priority on every move. Logic runs that coroutine, picks randomly among the top-priority moves
 * and waits a computed delay. It then passes, surrenders, or taps the move's two cells in random
 * order. BotInfo.Initialize has to run first: it fixes each hero's ability priority and the pass
 * and surrender schedule. intellectuality blends every score toward 1, so at 0 all heroes look
 * alike and at 1 the computed scores apply in full.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Base;
using Match3;
using Match3.Data.Settings;
using Match3.Mechanics.Common;
using Match3.Mechanics.DamageProcessors;
using Match3.Mechanics.Field;
using Match3.Mechanics.Heroes;
using Match3.Mechanics.Mechanics;
using Match3.Mechanics.Modifiers.Common;
using Match3.Mechanics.Players;
using Match3.Mechanics.Runes;
using UnityEngine;

using Random = Match3.Random;
using Time = Match3.Time;
using WaitForSeconds = Match3.WaitForSeconds;

namespace Battle
{
    public static class BotAdvLogic
    {
        #region Classes

        /// <summary>
        /// Category of a hero's active ability, read from the first effect's BotHelperAbilityType;
        /// each category has its own scoring rule in Initialize and OnTurn.
        /// </summary>
        public enum HeroAbility
        {
            Unknown,
            Damage,
            ManaBuff,
            ManaDebuff,
            DamageBuff,
            DamageDebuff,
            Shield,
            Bleeding,
            Stun,
            Clean,
            AddMana,
            Heal
        }

        /// <summary>
        /// Scoring state for one hero. abilityPriority is set once by Initialize, turnPriority is
        /// recomputed on every OnTurn, and priority is their product, which BotInfo.OnTurn reads
        /// per class.
        /// </summary>
        public sealed class HeroInfo
        {
            public Hero hero;

            public HeroClass @class;

            public HeroAbility ability;

            public bool hasWeapon;

            public float abilityPriority;

            public float turnPriority;

            public float priority;

            public HeroInfo(Hero hero)
            {
                this.hero = hero;
                @class = hero.Class;
                // Only the first effect decides the category; a null anywhere along the chain, or
                // an empty effects array, gives Unknown.
                ability = (hero.AbilityActive == null || hero.AbilityActive.Mechanics == null || 
                    hero.AbilityActive.Mechanics.Effects == null || hero.AbilityActive.Mechanics.Effects.Length <= 0) ?
                    HeroAbility.Unknown : hero.AbilityActive.Mechanics.Effects[0].BotHelperAbilityType;
                // Weapon holders other than Damage heroes get a turn bonus in OnTurn.
                hasWeapon = hero.Info.WeaponAttack > 0;
            }

            public void Initialize(PlayerInfo player, PlayerInfo enemy, float intellectuality)
            {
                // Returning here skips the Lerp at the end, so an Unknown hero keeps
                // abilityPriority at 0 and its priority stays 0 at any intellectuality.
                if (ability == HeroAbility.Unknown) { return; }

                switch (ability)
                {
                    case HeroAbility.Damage:
                    case HeroAbility.Bleeding:
                        // Ranks same-ability teammates by damage: index counts those stronger than
                        // this hero, and the count includes this hero, so it is at least 1.
                        // Example: three Damage heroes, this one second strongest: 1 - 1/3 ≈ 0.67,
                        // while the strongest gets 1.
                        abilityPriority = (1f - (GetIndexOfAbility(this, player) / (float)GetAbilitiesCount(player, ability)));
                        break;

                    case HeroAbility.Stun:
                        abilityPriority = 1f;
                        break;

                    // Rises with the number of damage and bleeding allies; e.g. 2 such heroes in a
                    // squad of 4 give 2 / 3 ≈ 0.67.
                    case HeroAbility.DamageBuff:
                        // This divides by squad size minus one, but never by less than one.
                        abilityPriority = (GetAbilitiesCount(player, HeroAbility.Damage) + GetAbilitiesCount(player, HeroAbility.Bleeding)) / (float)Mathf.Max(1, player.heroes.Length - 1);
                        break;

                    case HeroAbility.ManaBuff:
                    case HeroAbility.AddMana:
                        // Share of the settings' maximum squad size filled by teammates; e.g. 4
                        // heroes with a maximum of 5 give 3 / 5 = 0.6, and a lone hero gets 0.
                        abilityPriority = ((player.heroes.Length - 1) / (float)SingletonBehaviour<SquadSettings>.Instance.MaxSquadSize);
                        break;

                    case HeroAbility.ManaDebuff:
                        // Same ratio as the mana buffs, but measured on the enemy squad.
                        abilityPriority = ((enemy.heroes.Length - 1) / (float)SingletonBehaviour<SquadSettings>.Instance.MaxSquadSize);
                        break;

                    case HeroAbility.DamageDebuff:
                    case HeroAbility.Shield:
                    case HeroAbility.Heal:
                        // Share of the enemy squad that deals damage or bleeding; e.g. 2 of 4
                        // enemy heroes give 0.5.
                        abilityPriority = ((GetAbilitiesCount(enemy, HeroAbility.Damage) + GetAbilitiesCount(enemy, HeroAbility.Bleeding)) / (float)enemy.heroes.Length);
                        break;

                    case HeroAbility.Clean:
                        // Share of enemy heroes whose abilities fall in the buff, debuff, shield
                        // or bleeding group counted by GetBuffersCount.
                        abilityPriority = (GetBuffersCount(enemy) / (float)enemy.heroes.Length);
                        break;

                    default:
                        abilityPriority = 0.1f;
                        break;
                }

                // With intellectuality 0 every known ability scores 1, and at 1 the computed value
                // is kept; e.g. 0.5 blending 0.4 gives 0.7.
                abilityPriority = Mathf.Lerp(1f, abilityPriority, intellectuality);
            }

            public void OnTurn(PlayerInfo player, PlayerInfo enemy, FieldInfo field, float intellectuality)
            {
                // Ratio of this side's health to the other side's, e.g. 600 against 300 gives 2;
                // it is 1 when the other side is at zero health. It is tripled when the other side
                // drops below 20% normalized health, which lifts Damage and Bleeding scores.
                var enemyHealthRate = ((enemy.player.Health <= 0) ? 1f : ((float)player.player.Health / (float)enemy.player.Health));
                if (enemy.player.NormalizedHealth < 0.2f) { enemyHealthRate *= 3f; }

                switch (ability)
                {
                    case HeroAbility.Damage:
                        // Half comes from the health ratio and half from DamageModifier's -1, 0 or
                        // 1; e.g. a ratio of 2 with net positive modifiers gives 1.5.
                        turnPriority = 0.5f * enemyHealthRate + 0.5f * DamageModifier(this, player);
                        break;

                    case HeroAbility.Bleeding:
                        // Scores 0 while any bleeding mechanics sits on the other player or on one
                        // of its squad heroes, so bleeding is not stacked.
                        turnPriority = HasBuff<BleedingInjuryMechanics>(enemy) ? 0f : 0.5f * enemyHealthRate + 0.5f * DamageModifier(this, player);
                        break;

                    case HeroAbility.Stun:
                        // Only the first hero of the other squad is checked: if its ability's
                        // BlockTurns is below 2, the score is 1.1, which is above most other turn
                        // scores here.
                        turnPriority = enemy.player.Squad[0].AbilityActive.BlockTurns < 2 ? 1.1f : 0f;
                        break;

                    case HeroAbility.AddMana:
                        // Base 0.8 plus 0.1 for each other teammate above 75% mana; e.g. two such
                        // teammates give 1.0.
                        turnPriority = 0.8f;

                        foreach (var heroInfo in player.heroes)
                        {
                            if (heroInfo == this || !(heroInfo.hero.NormalizedMana > 0.75f)) { continue; }

                            turnPriority += 0.1f;
                        }
                        break;

                    case HeroAbility.DamageBuff:
                        // A continuous ability lasting more than one turn scores 0. Otherwise the
                        // score follows the average normalized mana of Damage teammates; e.g. two
                        // at 0.4 and 0.8 give 1.5 * 0.6 = 0.9.
                        if (hero.AbilityActive.Mechanics is ActiveContinuousMechanics
                            && (hero.AbilityActive.Mechanics as ActiveContinuousMechanics).Turns > 1) { turnPriority = 0f; }
                        else
                        {
                            var count = 0;
                            var mana = 0f;
                            foreach (var heroInfo in player.heroes)
                            {
                                if (heroInfo.ability != HeroAbility.Damage) { continue; }

                                ++count;
                                mana += heroInfo.hero.NormalizedMana;
                            }

                            // With no Damage teammates there is nothing to buff, and the count
                            // guard also avoids dividing by zero.
                            turnPriority = count < 1 ? 0f : 1.5f * (mana / count);
                        }
                        break;

                    case HeroAbility.ManaBuff:
                        if (hero.AbilityActive.Mechanics is ActiveContinuousMechanics
                            && (hero.AbilityActive.Mechanics as ActiveContinuousMechanics).Turns > 1) { turnPriority = 0f; }
                        else
                        {
                            var count = 0;
                            var mana = 0f;
                            foreach (var heroInfo in player.heroes)
                            {
                                // Averages the mana of teammates that are not mana buffers, and
                                // lower mana scores higher; e.g. an average of 0.2 gives 1.25 *
                                // 0.8 = 1.0.
                                if (heroInfo.ability == HeroAbility.ManaBuff) { continue; }

                                ++count;
                                mana += heroInfo.hero.NormalizedMana;
                            }

                            turnPriority = count < 1 ? 0f : 1.25f * (1f - (mana / count));
                        }
                        break;

                    case HeroAbility.ManaDebuff:
                        if (hero.AbilityActive.Mechanics is ActiveContinuousMechanics
                            && (hero.AbilityActive.Mechanics as ActiveContinuousMechanics).Turns > 1) { turnPriority = 0f; }
                        else
                        {
                            var count = 0;
                            var mana = 0f;
                            // Every hero on the other side is counted, so only an empty squad
                            // takes the zero branch.
                            foreach (var heroInfo in enemy.heroes)
                            {
                                ++count;
                                mana += heroInfo.hero.NormalizedMana;
                            }

                            turnPriority = count < 1 ? 0f : 1.25f * (1f - (mana / count));
                        }
                        break;

                    case HeroAbility.DamageDebuff:
                        if (hero.AbilityActive.Mechanics is ActiveContinuousMechanics
                            && (hero.AbilityActive.Mechanics as ActiveContinuousMechanics).Turns > 1) { turnPriority = 0f; }
                        else
                        {
                            var count = 0;
                            var mana = 0f;
                            foreach (var heroInfo in enemy.heroes)
                            {
                                // Looks at the other side's Damage heroes: the fuller their mana,
                                // the higher the score, using the same 1.5 scale as DamageBuff.
                                if (heroInfo.ability != HeroAbility.Damage) { continue; }

                                ++count;
                                mana += heroInfo.hero.NormalizedMana;
                            }

                            turnPriority = count < 1 ? 0f : 1.5f * (mana / count);
                        }
                        break;

                    case HeroAbility.Shield:
                        // The flag becomes true if bleeding already sits on this side, or if any
                        // opposing Damage or Bleeding hero holds more than half mana; the score is
                        // then 1, otherwise 0.
                        var hasBleedings = HasBuff<BleedingInjuryMechanics>(player);
                        if (!hasBleedings)
                        {
                            foreach (var heroInfo in enemy.heroes)
                            {
                                if (heroInfo.ability != HeroAbility.Damage && heroInfo.ability != HeroAbility.Bleeding) { continue; }
                                if (heroInfo.hero.NormalizedMana <= 0.5f) { continue; }

                                hasBleedings = true;
                                break;
                            }
                        }

                        turnPriority = (hasBleedings) ? 1f : 0f;
                        break;

                    case HeroAbility.Heal:
                        // A full-health side scores 0; otherwise the score runs from 0.15 up to
                        // 1.0; e.g. normalized health 0.4 gives 0.6 * 0.85 + 0.15 = 0.66.
                        turnPriority = (player.player.Health < player.player.HealthMax)
                            ? ((1f - player.player.NormalizedHealth) * 0.85f + 0.15f) : 0f;
                        break;

                    case HeroAbility.Clean:
                        // Scores 1 when only this side carries negative modifiers, 0.5 when both
                        // sides do, and 0 when this side has none.
                        turnPriority = HasNegatives(player) ? (HasNegatives(enemy) ? 0.5f : 1f) : 0f;
                        break;

                    default:
                        turnPriority = 0.1f;
                        break;
                }

                // Adds 0.125 and up to 0.25 more when damage modifiers are net positive; a net
                // negative modifier is clamped to 0, so the bonus never drops below 0.125.
                if (hasWeapon && ability != HeroAbility.Damage)
                {
                    turnPriority += (0.125f + 0.25f * Mathf.Max(0f, DamageModifier(this, player)));
                }

                // MaxMana holds only the bot's own heroes, so enemy heroes skip this step. The
                // best single-move mana is shared across heroes of the same class (rounded up),
                // added to current mana and divided by ManaMax. Example: best 12 shared by 2
                // heroes, mana 20 of 50: (6 + 20) / 50 = 0.52, so the score is multiplied by 1.52.
                if (field.MaxMana.ContainsKey(this))
                {
                    turnPriority *= (1f + (Mathf.CeilToInt(field.MaxMana[this] / (float)GetClassCount(@class, player)) + hero.Mana) / (float)hero.ManaMax);
                }

                turnPriority = Mathf.Lerp(1f, turnPriority, intellectuality);
                
                // BotInfo.OnTurn takes the highest of these per hero class.
                priority = (turnPriority * abilityPriority);
            }

            /// <summary>
            /// Counts heroes of the given class on that side; when called from OnTurn this hero is
            /// in the list, so the result is at least 1.
            /// </summary>
            private int GetClassCount(HeroClass @class, PlayerInfo player)
            {
                var count = 0;
                foreach (var heroInfo in player.heroes)
                {
                    if (heroInfo.@class == @class) { ++count; }
                }

                return count;
            }

            /// <summary>
            /// Attack, plus the first effect's integer value when the ability is Damage.
            /// </summary>
            private int GetHeroDamage(HeroInfo hero)
            {
                var damage = hero.hero.Attack;
                if (hero.ability == HeroAbility.Damage)
                {
                    damage += hero.hero.AbilityActive.Mechanics.Effects[0].BaseEffect.GetIntValue(hero.hero.Info, null);
                }

                return damage;
            }

            /// <summary>
            /// Counts same-ability teammates whose effect value (plus attack for Damage heroes) is
            /// strictly higher; equal heroes share a rank because ties do not raise the index.
            /// </summary>
            private int GetIndexOfAbility(HeroInfo hero, PlayerInfo player)
            {
                var index = 0;
                var damage = hero.hero.AbilityActive.Mechanics.Effects[0].BaseEffect.GetIntValue(hero.hero.Info, null);
                if (hero.ability == HeroAbility.Damage) { damage += hero.hero.Attack; }

                foreach (var heroInfo in player.heroes)
                {
                    if (heroInfo == hero || heroInfo.ability != hero.ability) { continue; }

                    var heroDamage = heroInfo.hero.AbilityActive.Mechanics.Effects[0].BaseEffect.GetIntValue(heroInfo.hero.Info, null);
                    if (heroInfo.ability == HeroAbility.Damage) { heroDamage += heroInfo.hero.Attack; }

                    if (heroDamage > damage) { ++index; }
                }

                return index;
            }

            private int GetAbilitiesCount(PlayerInfo player, HeroAbility ability)
            {
                var count = 0;
                foreach (var heroInfo in player.heroes)
                {
                    if (heroInfo.ability == ability) { ++count; }
                }

                return count;
            }

            /// <summary>
            /// Counts heroes whose ability is a mana or damage buff or debuff, a shield or
            /// bleeding.
            /// </summary>
            private int GetBuffersCount(PlayerInfo player)
            {
                var count = 0;
                foreach (var heroInfo in player.heroes)
                {
                    switch(heroInfo.ability)
                    {
                        case HeroAbility.ManaBuff:
                        case HeroAbility.ManaDebuff:
                        case HeroAbility.DamageBuff:
                        case HeroAbility.DamageDebuff:
                        case HeroAbility.Shield:
                        case HeroAbility.Bleeding:
                            ++count;
                            break;
                    }
                }

                return count;
            }

            /// <summary>
            /// Looks through the player-level cancellables first, then each squad hero's, and
            /// returns on the first one of type T.
            /// </summary>
            private bool HasBuff<T>(PlayerInfo player) where T : ICancellable
            {
                var pl = player.player;

                foreach (var cancellable in pl.AllCancelable)
                {
                    if (cancellable is T) { return true; }
                }

                foreach (var hero in pl.Squad)
                {
                    foreach (var cancellable in hero.AllCancelable)
                    {
                        if (cancellable is T) { return true; }
                    }
                }

                return false;
            }

            /// <summary>
            /// True on any negative attack or defence modifier at player level, or any negative
            /// damage, periodic damage or mana-gain modifier on a squad hero.
            /// </summary>
            private bool HasNegatives(PlayerInfo player)
            {
                var pl = player.player;

                if (pl.ModifierAttack < 0 || pl.ModifierAttackPersent < 0
                    || pl.ModifierDefence < 0 || pl.ModifierDefencePersent < 0)
                {
                    return true;
                }

                foreach (var hero in pl.Squad)
                {
                    if (hero.ModifierAbilityDamage < 0 || hero.ModifierAbilityDamagePersent < 0
                        || hero.ModifierDamage < 0 || hero.ModifierDamagePersent < 0
                        || hero.ModifierPeriodicDamage < 0 || hero.ModifierPeriodicDamagePersent < 0
                        || hero.ModifierManaGetting < 0 || hero.ModifierManaGettingForRunes < 0
                        || hero.ModifierManaGettingForRunesPersent < 0 || hero.ModifierManaGettingPersent < 0)
                    {
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// Returns 1 when only positive damage modifiers are found, -1 when only negative ones
            /// are, and 0 when both or neither appear. The hero's own modifiers are checked first,
            /// then the player's attack modifiers, then each teammate's. Each later stage runs only
            /// while one of the signs is still missing, and the squad loop stops once both are
            /// seen.
            /// </summary>
            private float DamageModifier(HeroInfo hero, PlayerInfo player)
            {
                var negs = false;
                var poss = false;
                var h = hero.hero;
                negs = h.ModifierAbilityDamage < 0 || h.ModifierAbilityDamagePersent < 0
                    || h.ModifierDamage < 0 || h.ModifierDamagePersent < 0
                    || h.ModifierPeriodicDamage < 0 || h.ModifierPeriodicDamagePersent < 0;
                poss = h.ModifierAbilityDamage > 0 || h.ModifierAbilityDamagePersent > 0
                    || h.ModifierDamage > 0 || h.ModifierDamagePersent > 0
                    || h.ModifierPeriodicDamage > 0 || h.ModifierPeriodicDamagePersent > 0;

                if (!negs || !poss)
                {
                    var pl = player.player;

                    if (pl.ModifierAttack < 0 || pl.ModifierAttackPersent < 0) { negs = true; }
                    if (pl.ModifierAttack > 0 || pl.ModifierAttackPersent > 0) { poss = true; }

                    if (!negs || !poss)
                    {
                        foreach (var hr in pl.Squad)
                        {
                            if (hr == hero.hero) { continue; }

                            if (hr.ModifierAbilityDamage < 0 || hr.ModifierAbilityDamagePersent < 0
                                || hr.ModifierDamage < 0 || hr.ModifierDamagePersent < 0
                                || hr.ModifierPeriodicDamage < 0 || hr.ModifierPeriodicDamagePersent < 0)
                            {
                                negs = true;
                            }

                            if (hr.ModifierAbilityDamage > 0 || hr.ModifierAbilityDamagePersent > 0
                                || hr.ModifierDamage > 0 || hr.ModifierDamagePersent > 0
                                || hr.ModifierPeriodicDamage > 0 || hr.ModifierPeriodicDamagePersent > 0)
                            {
                                poss = true;
                            }

                            if (poss && negs) { break; }
                        }
                    }
                }

                return negs && !poss ? -1f : (poss && !negs ? 1f : 0f);
            }
        }

        /// <summary>
        /// Wraps a Player with one HeroInfo per squad slot, in squad order.
        /// </summary>
        public sealed class PlayerInfo
        {
            public Player player;

            public HeroInfo[] heroes;

            public PlayerInfo(Player player)
            {
                this.player = player;

                heroes = new HeroInfo[player.Squad.Length];
                for (int i = 0, count = heroes.Length; i < count; i++)
                {
                    heroes[i] = new HeroInfo(player.Squad[i]);
                }
            }

            /// <summary>
            /// Passes this side as the hero's own side and the given side as its opponent, so each
            /// side scores its heroes against the other.
            /// </summary>
            public void Initialize(PlayerInfo enemy, float intellectuality)
            {
                foreach (var heroInfo in heroes)
                {
                    heroInfo.Initialize(this, enemy, intellectuality);
                }
            }

            public void OnTurn(PlayerInfo enemy, FieldInfo field, float intellectuality)
            {
                foreach (var heroInfo in heroes)
                {
                    heroInfo.OnTurn(this, enemy, field, intellectuality);
                }
            }
        }

        /// <summary>
        /// Per-battle bot settings and state. pass and surrender are probabilities tested against
        /// Random.value. passNum is the turn a pass window starts (-1 for none) and passCount is
        /// how many extra turns it lasts. turn is advanced by Logic, and surrendTurn is the last
        /// turn on which surrender may be chosen.
        /// </summary>
        public sealed class BotInfo
        {
            public float intellectuality = 0.5f;

            public float adaptability = 0.5f;

            public float surrender;

            public float pass;

            public PlayerInfo player;

            public PlayerInfo enemy;

            public FieldInfo field = new FieldInfo();

            public Dictionary<HeroClass, float> priorities = new Dictionary<HeroClass, float>();

            public int passNum = -1;

            public int passCount;

            public int turn;

            public int surrendTurn = -1;

            public void Initialize()
            {
                // Both sides are scored against each other once, so both must be assigned before
                // this call.
                if (player != null && enemy != null)
                {
                    player.Initialize(enemy, intellectuality);
                    enemy.Initialize(player, intellectuality);
                }

                // With probability pass, a pass window is scheduled from Random.Range(1, 10). Its
                // extra length is 0 when the first draw is above 0.3, otherwise 1 or 2 depending
                // on a second draw.
                if (Random.value < pass)
                {
                    passNum = Random.Range(1, 10);
                    passCount = (Random.value > 0.3f) ? 0 : ((Random.value > 0.5f) ? 1 : 2);
                }
                
                // Logic considers surrender only while turn is at most this value.
                surrendTurn = Random.Range(0, 12);
            }

            /// <summary>
            /// The order matters: the field scan must finish before hero scoring, because
            /// HeroInfo.OnTurn reads field.MaxMana, and class priorities must be complete before
            /// CalculatePriorities stamps each move.
            /// </summary>
            public IEnumerator OnTurn()
            {
                if (player == null || enemy == null) { yield break; }

                var routine = field.OnTurn(SingletonBehaviour<Game>.Instance.Field, player, intellectuality);
                // Steps the field coroutine and yields null after each step, so Logic can spread
                // the scan over frames.
                while (routine.MoveNext()) { yield return null; }

                player.OnTurn(enemy, field, intellectuality);
                enemy.OnTurn(player, field, intellectuality);

                // Resets every class to 0 so scores from the previous turn are not carried over.
                foreach (HeroClass clas in Enum.GetValues(typeof(HeroClass)))
                {
                    if (!priorities.ContainsKey(clas))
                    {
                        priorities.Add(clas, 0f);
                    }
                    else
                    {
                        priorities[clas] = 0f;
                    }
                }

                foreach (var hero in player.heroes)
                {
                    // A class's priority is the highest priority among the bot's heroes of that
                    // class.
                    priorities[hero.@class] = Mathf.Max(priorities[hero.@class], hero.priority);
                }

                var enemyPriorities = new Dictionary<HeroClass, float>();
                foreach (var hero in enemy.heroes)
                {
                    if (!enemyPriorities.ContainsKey(hero.@class)) { enemyPriorities.Add(hero.@class, 0f); }
                    enemyPriorities[hero.@class] = Mathf.Max(enemyPriorities[hero.@class], hero.priority);
                }

                foreach (HeroClass clas in Enum.GetValues(typeof(HeroClass)))
                {
                    if (enemyPriorities.ContainsKey(clas))
                    {
                        // A quarter of the enemy's best priority for the class is added, then the
                        // total is scaled by intellectuality; e.g. own 0.8, enemy 0.4,
                        // intellectuality 0.5 gives (0.8 + 0.1) * 0.5 = 0.45. At intellectuality 0
                        // every class scores 0, so every move ties at priority 0.
                        priorities[clas] += enemyPriorities[clas] * 0.25f;
                    }

                    priorities[clas] *= intellectuality;
                }

                yield return null;

                // intellectuality is passed in as avalanceVisibility, so the same value weights
                // cascade levels.
                field.CalculatePriorities(priorities, intellectuality);
            }
        }

        /// <summary>
        /// Holds the moves found on the live field for the current turn and each bot hero's best
        /// mana from a single move.
        /// </summary>
        public sealed class FieldInfo
        {
            private Field field;

            private List<Move> moves = new List<Move>();

            /// <summary>
            /// Keyed only by the bot's own heroes; each value is the rounded-up, cascade-weighted
            /// mana of that hero's best move.
            /// </summary>
            private Dictionary<HeroInfo, int> maxMana = new Dictionary<HeroInfo, int>();

            public List<Move> Moves { get { return moves; } }

            public Dictionary<HeroInfo, int> MaxMana { get { return maxMana; } }

            /// <summary>
            /// Visits every non-empty cell from the bottom row upward and from left to right,
            /// trying a swap with the cell above and the cell to the right, so each adjacent pair
            /// is tried once. It yields after each attempt. A failure in one attempt is logged and
            /// the scan continues.
            /// </summary>
            public IEnumerator OnTurn(Field field, PlayerInfo player, float avalanceVisibility)
            {
                this.field = field;
                moves.Clear();
                maxMana.Clear();

                foreach (var y in field.FromBottomToTop)
                {
                    foreach (var x in field.FromLeftToRight)
                    {
                        var cell = field.GetCell(x, y);
                        if (cell == null || cell.IsEmpty) { continue; }

                        try
                        {
                            if (cell.Above != null && !cell.Above.IsEmpty)
                            {
                                GetMove(player, cell, cell.Above);
                            }
                        }
                        catch (Exception error)
                        {
                            Debug.LogErrorF("Произошла ошибка в логике бота при рассчете хода:\n{0}\nХод из {1} в {2}\n{3}",
                                error.ToString(), cell, cell.Above, field);
                        }

                        yield return null;

                        try
                        {
                            if (cell.Right != null && !cell.Right.IsEmpty)
                            {
                                GetMove(player, cell, cell.Right);
                            }
                        }
                        catch (Exception error)
                        {
                            Debug.LogErrorF("Произошла ошибка в логике бота при рассчете хода:\n{0}\nХод из {1} в {2}\n{3}",
                                error.ToString(), cell, cell.Right, field);
                        }

                        yield return null;
                    }
                }

                // Cascade level k is weighted by avalanceVisibility to the power k; e.g. 6 mana
                // then 3 on the next level at 0.5 gives 6 + 1.5 = 7.5, stored as 8.
                foreach (var hero in player.heroes)
                {
                    maxMana.Add(hero, 0);
                    foreach (var move in moves)
                    {
                        var mana = 0f;
                        var visibility = 1f;

                        foreach (var heroIntDictionary in move.Mana)
                        {
                            if (heroIntDictionary.ContainsKey(hero))
                            {
                                mana += heroIntDictionary[hero] * visibility;
                            }

                            visibility *= avalanceVisibility;
                        }

                        maxMana[hero] = Mathf.Max(maxMana[hero], Mathf.CeilToInt(mana));
                    }

                    yield return null;
                }
            }

            /// <summary>
            /// Sums each hero's mana times its class priority. Unlike OnTurn, level 0 is already
            /// weighted by avalanceVisibility, so at 0.5 the levels count 0.5, 0.25 and so on.
            /// </summary>
            public void CalculatePriorities(Dictionary<HeroClass, float> priorities, float avalanceVisibility)
            {
                foreach (var move in moves)
                {
                    var priority = 0f;
                    var visibility = avalanceVisibility;

                    foreach (var heroIntDictionary in move.Mana)
                    {
                        foreach (var pair in heroIntDictionary)
                        {
                            priority += pair.Value * visibility * priorities[pair.Key.@class];
                        }

                        visibility *= avalanceVisibility;
                    }

                    // Multiplies by 1 plus 0.2 times the first level's combination type value,
                    // faded toward 0 as avalanceVisibility rises. Example with a type value of 1
                    // and visibility 0.5: raw 10 becomes 10 * 1.1 = 11.
                    move.Priority = Mathf.CeilToInt(priority * (1f + 0.2f * Mathf.Lerp((int)move.Type[0], 0f, avalanceVisibility)));
                    // Blends toward the nearest multiple of 3, more strongly at low visibility
                    // because the weight is its square. Continuing the example: round(11 / 3) * 3
                    // = 12; Lerp(12, 11, 0.25) = 11.75, stored as 12. Moves with similar
                    // priorities tie more often this way.
                    move.Priority = Mathf.CeilToInt(Mathf.Lerp(Mathf.Round((float)move.Priority / 3f) * 3f, (float)move.Priority, avalanceVisibility * avalanceVisibility));
                }
            }

            /// <summary>
            /// The runes are swapped on the real game field and swapped back at the end. Wild runes
            /// are set to class All during detection and then set to None. A Move is built only
            /// when detection finds a match, while the runes are still swapped, so its copied field
            /// reflects the swap. Detection errors are only logged, which still lets the swap be
            /// undone.
            /// </summary>
            private void GetMove(PlayerInfo player, Cell from, Cell to)
            {
                SingletonBehaviour<Game>.Instance.Field.SwapRunes(from, to);

                if (from.Rune is RuneWild) { (from.Rune as RuneWild).Class = HeroClass.All; }
                if (to.Rune is RuneWild) { (to.Rune as RuneWild).Class = HeroClass.All; }

                try
                {
                    List<Combination> combinations;
                    List<Cell> sentencedCells;

                    if (SingletonBehaviour<Game>.Instance.Match3.Detect(out combinations, out sentencedCells))
                    {
                        moves.Add(new Move(this, player, from, to, combinations, sentencedCells));
                    }
                }
                catch (Exception error)
                {
                    Debug.LogWarningF("Произошла ошибка в логике бота при определении комбинаций:{0}", error);
                }

                if (from.Rune is RuneWild) { (from.Rune as RuneWild).Class = HeroClass.None; }
                if (to.Rune is RuneWild) { (to.Rune as RuneWild).Class = HeroClass.None; }

                SingletonBehaviour<Game>.Instance.Field.SwapRunes(from, to);
            }

            /// <summary>
            /// Simulates one swap. Mana[0] is the mana from the immediate matches and each later
            /// entry is one cascade level. Type holds the highest combination type found on each
            /// level that had matches.
            /// </summary>
            public sealed class Move
            {
                /// <summary>
                /// Cells cleared so far. It is never emptied between levels; CalculateAvalance
                /// filters by owning field, so cells from earlier fields are ignored.
                /// </summary>
                private HashSet<Cell> destroyed = new HashSet<Cell>();

                private Field field;

                private PlayerInfo player;


                /// <summary>
                /// Initialize must run first because it adds the level-0 mana dictionary that
                /// CalculateDestruction writes into. CalculateAvalance then recurses once for each
                /// further level that has matches.
                /// </summary>
                public Move(FieldInfo info, PlayerInfo player, Cell from, Cell to, List<Combination> combinations, List<Cell> sentencedCells)
                {
                    Initialize(info, player, from, to);

                    Type = new List<CombinationType>();

                    CalculateDestruction(combinations, sentencedCells);
                    CalculateAvalance();
                }

                public Cell From
                {
                    get;
                    private set;
                }

                public Cell To
                {
                    get;
                    private set;
                }

                public List<CombinationType> Type
                {
                    get;
                    private set;
                }

                /// <summary>
                /// Set by FieldInfo.CalculatePriorities and compared in Logic to find the best
                /// moves.
                /// </summary>
                public int Priority
                {
                    get;
                    set;
                }

                public List<Dictionary<HeroInfo, int>> Mana
                {
                    get;
                    private set;
                }

                private void Initialize(FieldInfo info, PlayerInfo player, Cell from, Cell to)
                {
                    field = info.field;
                    this.player = player;
                    From = from;
                    To = to;
                    Mana = new List<Dictionary<HeroInfo, int>>();

                    AddAvalanceLevel();
                }

                /// <summary>
                /// Starts a new cascade level with every bot hero at 0; both AddMana overloads
                /// always write to the newest level.
                /// </summary>
                private void AddAvalanceLevel()
                {
                    var dictionary = new Dictionary<HeroInfo, int>();
                    Mana.Add(dictionary);
                    foreach (var hero in player.heroes)
                    {
                        dictionary.Add(hero, 0);
                    }
                }

                /// <summary>
                /// Mana goes to this side's heroes of the combination's class. With none, the
                /// non-color amount goes to every hero that can get mana and mana for combos.
                /// </summary>
                private void AddMana(Combination combination)
                {
                    var dictionary = Mana[Mana.Count - 1];

                    var mana = 0;
                    var heroes = player.player.GetHeroesFromSquad(combination.Class).Select(hero => player.heroes.FirstOrDefault(h => h.hero == hero)).Where(hero => hero != null).ToList();

                    if (heroes.Count > 0)
                    {
                        mana = combination.Length * SingletonBehaviour<PlayerSettings>.Instance.ManaPerRune;
                    }
                    else
                    {
                        mana = combination.Length * SingletonBehaviour<PlayerSettings>.Instance.NonColorCombinationMana;
                        foreach (var h in player.heroes)
                        {
                            var hero = h.hero;
                            if (hero.CanGetMana && hero.CanGetManaForCombo) { heroes.Add(h); }
                        }
                    }

                    // Two or more heroes each get the share rounded up, so the total can exceed
                    // the pool; e.g. 12 mana among 5 heroes gives 3 each, 15 in all.
                    mana = heroes.Count >= 2 ? Mathf.CeilToInt(mana / (float)heroes.Count) : mana;
                    foreach (var hero in heroes)
                    {
                        dictionary[hero] += mana;
                    }
                }

                /// <summary>
                /// Counts runes per real class, skipping None and All. Each class's runes feed its
                /// own heroes. Classes with no hero on this side add non-color mana to a shared
                /// pool, which is split among heroes able to take combo mana. Example: 3 runes of a
                /// class held by two heroes with ManaPerRune 2 give each hero 3.
                /// </summary>
                private void AddMana(List<Rune> runes)
                {
                    if (runes.Count < 1) { return; }

                    var dictionary = Mana[Mana.Count - 1];
                    var classesCount = new Dictionary<HeroClass, int>();
                    var separatedMana = 0;

                    foreach (var rune in runes)
                    {
                        if (rune.Class != HeroClass.None && rune.Class != HeroClass.All)
                        {
                            if (classesCount.ContainsKey(rune.Class)) { ++classesCount[rune.Class]; }
                            else { classesCount.Add(rune.Class, 1); }
                        }
                    }

                    foreach (var pair in classesCount)
                    {
                        if (pair.Value <= 0) { continue; }

                        var heroes = player.player.GetHeroesFromSquad(pair.Key).Select(hero => player.heroes.FirstOrDefault(h => h.hero == hero)).Where(hero => hero != null).ToList();
                        if (heroes.Count < 1)
                        {
                            separatedMana += SingletonBehaviour<PlayerSettings>.Instance.NonColorCombinationMana * pair.Value;
                            continue;
                        }

                        var mana = pair.Value * SingletonBehaviour<PlayerSettings>.Instance.ManaPerRune;
                        mana = heroes.Count >= 2 ? Mathf.CeilToInt(mana / (float)heroes.Count) : mana;
                        foreach (var hero in heroes)
                        {
                            dictionary[hero] += mana;
                        }
                    }

                    if (separatedMana > 0)
                    {
                        var heroes = player.player.Squad.Where(hero => hero.CanGetMana && hero.CanGetManaForCombo).Select(hero => player.heroes.FirstOrDefault(h => h.hero == hero)).Where(hero => hero != null).ToList();
                        if (heroes.Count > 0)
                        {
                            var mana = heroes.Count >= 2 ? Mathf.CeilToInt(separatedMana / (float)heroes.Count) : separatedMana;
                            foreach (var hero in heroes)
                            {
                                dictionary[hero] += mana;
                            }
                        }
                    }
                }

                /// <summary>
                /// The recorded type is the highest among the combinations by enum order, and stays
                /// Invalid if the list is empty. Combination cells and sentenced cells are marked
                /// first, so the bonus effects that follow skip them and no cell is counted twice.
                /// </summary>
                private void CalculateDestruction(List<Combination> combinations, List<Cell> sentencedCells)
                {
                    var type = CombinationType.Invalid;

                    foreach (var combination in combinations)
                    {
                        if (type < combination.Type) { type = combination.Type; }
                        AddMana(combination);
                        foreach (var cell in combination.Cells)
                        {
                            destroyed.Add(cell);
                        }
                    }

                    Type.Add(type);

                    AddMana(sentencedCells.Select(cell => cell.Rune).Where(rune => rune != null).ToList());
                    foreach (var cell in sentencedCells) { destroyed.Add(cell); }

                    foreach (var combination in combinations)
                    {
                        switch (combination.Type)
                        {
                            case CombinationType.Super:
                                CalculateDestructionForSuper(combination.Center, combination.Class);
                                break;

                            case CombinationType.BonusLine:
                                // A horizontal bonus line clears its column and a vertical one
                                // clears its row.
                                if (combination.Axis == Axis.Horizontal)
                                {
                                    CalculateDestructionForVertical(combination.Center);
                                }
                                else
                                {
                                    CalculateDestructionForHorizontal(combination.Center);
                                }
                                break;

                            case CombinationType.BonusBomb:
                                CalculateDestructionForBomb(combination.Center);
                                break;
                        }
                    }
                }

                /// <summary>
                /// Clears the whole row of the given cell, skipping empty cells and cells already
                /// counted, and credits mana for the runes collected.
                /// </summary>
                private void CalculateDestructionForHorizontal(Cell cell)
                {
                    var runes = new List<Rune>();
                    for (int x = 0, count = field.Width; x < count; x++)
                    {
                        var neighbour = field.GetCell(x, cell.Y);
                        if (neighbour == null || neighbour.IsEmpty || destroyed.Contains(neighbour)) { continue; }

                        runes.Add(neighbour.Rune);
                        destroyed.Add(neighbour);
                    }

                    AddMana(runes);
                }

                /// <summary>
                /// Same as the row case, but down the cell's column.
                /// </summary>
                private void CalculateDestructionForVertical(Cell cell)
                {
                    var runes = new List<Rune>();
                    for (int y = 0, count = field.Height; y < count; y++)
                    {
                        var neighbour = field.GetCell(cell.X, y);
                        if (neighbour == null || neighbour.IsEmpty || destroyed.Contains(neighbour)) { continue; }

                        runes.Add(neighbour.Rune);
                        destroyed.Add(neighbour);
                    }

                    AddMana(runes);
                }

                private void CalculateDestructionForBomb(Cell cell)
                {
                    var runes = new List<Rune>();
                    // Uses the bomb rune's own radius when the centre holds one, otherwise the
                    // radius from the global bomb settings.
                    var radius = cell.Rune is Match3.Mechanics.Runes.RuneBonusBomb
                        ? (cell.Rune as Match3.Mechanics.Runes.RuneBonusBomb).Radius : SingletonBehaviour<Base.RuneBonusBomb>.Instance.Radius;

                    field.ForEachRune(cell, Axis.All, radius,
                        rune =>
                        {
                            if (!destroyed.Contains(rune.Cell))
                            {
                                runes.Add(rune);
                                destroyed.Add(rune.Cell);
                            }
                        });

                    AddMana(runes);
                }

                /// <summary>
                /// For class All, the class whose rune count is the median is used. Equal counts
                /// are bumped to the next free key; e.g. counts 5, 5 and 8 become keys 5, 6 and 8,
                /// and index 3 / 2 = 1 selects the class keyed 6. Then every colored rune of that
                /// class not yet counted is cleared.
                /// </summary>
                private void CalculateDestructionForSuper(Cell cell, HeroClass @class)
                {
                    if (@class == HeroClass.All)
                    {
                        var classesCount = new SortedList<int, HeroClass>();
                        foreach (HeroClass clas in Enum.GetValues(typeof(HeroClass)))
                        {
                            if (clas == HeroClass.All || clas == HeroClass.None) { continue; }

                            var count = field.RunesCount(clas);
                            while (classesCount.ContainsKey(count)) { ++count; }
                            classesCount.Add(count, clas);
                        }

                        @class = classesCount[classesCount.Keys[classesCount.Count / 2]];
                    }

                    var runes = new List<Rune>();
                    field.ForEachRune<RuneColored>(rune =>
                        {
                            if (!destroyed.Contains(rune.Cell))
                            {
                                runes.Add(rune);
                                destroyed.Add(rune.Cell);
                            }
                        },
                        @class);

                    AddMana(runes);
                }

                /// <summary>
                /// Copies the current field, clears the cells of this level that belong to it, and
                /// moves the nearest non-empty cell above down into each empty cell. It then opens
                /// a new level and detects again. The new level is added before detection, so the
                /// last Mana entry always holds zeros and Mana has one more entry than Type.
                /// </summary>
                private void CalculateAvalance()
                {
                    var f = new Field(field.Width, field.Height, field.Tutorial);
                    f.Generate(field);

                    foreach (var cell in destroyed)
                    {
                        if (cell.Field == field)
                        {
                            f.Destroy(f.GetCell(cell.X, cell.Y));
                        }
                    }

                    // From here on the helpers and the owning-field check work on the copy, so the
                    // real field is never changed by the cascade.
                    field = f;

                    foreach (var fieldCell in f.Cells)
                    {
                        if (!fieldCell.IsEmpty) { continue; }

                        for (var neighbour = fieldCell.Above; neighbour != null; neighbour = neighbour.Above)
                        {
                            if (neighbour.IsEmpty) { continue; }

                            f.SwapRunes(fieldCell, neighbour);
                            break;
                        }
                    }
                    

                    AddAvalanceLevel();

                    List<Combination> combinations;
                    List<Cell> sentencedCells;
                    f.Mechanics.Detect(out combinations, out sentencedCells);
                    if (combinations.Count > 0)
                    {
                        CalculateDestruction(combinations, sentencedCells);
                        // Recursion ends when a settled copy has no matches.
                        CalculateAvalance();
                    }
                }
            }
        }

        #endregion
        
        /// <summary>
        /// Runs the scoring coroutine one step per frame at normal speed or slower; above time
        /// scale 1 it runs to the end within one frame.
        /// </summary>
        public static IEnumerator Logic(BotInfo info)
        {
            var routine = info.OnTurn();
            while (routine.MoveNext())
            {
                if (Time.timeScale <= 1f) { yield return null; }
            }

            List<FieldInfo.Move> moves = new List<FieldInfo.Move>();
            foreach (var move in info.field.Moves)
            {
                // Keeps every move that ties for the highest priority; a higher priority replaces
                // the list.
                if (moves.Count < 1 || moves[0].Priority < move.Priority)
                {
                    moves.Clear();
                    moves.Add(move);
                }
                else if (moves[0].Priority == move.Priority)
                {
                    moves.Add(move);
                }
            }

            // With no valid move the turn ends here, and turn is not advanced.
            if (moves.Count < 1) { yield break; }

            var selectedMove = moves[Random.Range(0, moves.Count)];
            // The delay depends on how obvious the chosen move is compared with the others (see
            // GetDelay).
            yield return new WaitForSeconds(GetDelay(info, selectedMove, info.field.Moves));
            
            // Waits out a paused game timer, but only at normal speed or slower.
            if (Time.timeScale <= 1f)
            {
                while (SingletonBehaviour<Game>.Instance.GameTimer.Paused)
                {
                    yield return null;
                }
            }

            // For this game type a web request is made; if it reports an error, the game's
            // internet wait starts, and the bot waits until that wait ends.
            if (SingletonBehaviour<Game>.Instance is GameOnlineFakePvP)
            {
                using (var requestWWW = new WWW("http://google.com"))
                {
                    yield return null;

                    while (!requestWWW.isDone)
                    {
                        yield return null;
                    }

                    if (!string.IsNullOrEmpty(requestWWW.error))
                    {
                        (SingletonBehaviour<Game>.Instance as GameOnlineFakePvP).StartWaitInternet();
                    }
                }

                while ((SingletonBehaviour<Game>.Instance as GameOnlineFakePvP).WaitInternet)
                {
                    yield return null;
                }
            }

            var pass = false;
            // Passes on every turn from passNum to passNum + passCount inclusive; e.g. 4 and 2
            // pass on turns 4, 5 and 6. Once the window is over, with probability pass a new
            // window starts 1 to 9 turns ahead, lasting 1 extra turn, or 3 when both draws fail.
            if (info.passNum > -1 && info.passNum <= info.turn)
            {
                if (info.passNum + info.passCount >= info.turn)
                {
                    pass = true;
                }
                else if (Random.value < info.pass)
                {
                    info.passNum = info.turn + Random.Range(1, 10);
                    info.passCount = Random.value > 0.3 ? 1 : Random.value > 0.5 ? 1 : 3;
                }
            }

            if (!pass)
            {
                var surrender = false;

                if (info.surrendTurn >= info.turn)
                {
                    // Needs the chosen move's first type value to be at most 3, a random draw
                    // below surrender, and the bot behind: 0.3 or more lower in normalized health,
                    // or under 40% of the enemy's health.
                    if ((int)selectedMove.Type[0] <= 3 && Random.value < info.surrender)
                    {
                        if (info.player.player.NormalizedHealth + 0.3f < info.enemy.player.NormalizedHealth
                            || info.player.player.Health < info.enemy.player.Health * 0.4f)
                        {
                            surrender = true;
                        }
                    }
                }

                if (surrender)
                {
                    SingletonBehaviour<Game>.Instance.PlayerSurrendered(info.player.player);
                }
                else if (Random.value > 0.5f)
                {
                    info.player.player.TapOnCell(selectedMove.From);
                    info.player.player.TapOnCell(selectedMove.To);
                }
                else
                {
                    info.player.player.TapOnCell(selectedMove.To);
                    info.player.player.TapOnCell(selectedMove.From);
                }
            }
            
            // Runs after a pass or a surrender as well, advancing the schedule that both checks
            // read.
            info.turn++;
        }

        /// <summary>
        /// Weight of each combination type when judging how easy a move is to spot; GetDelay looks
        /// up every type recorded in a move.
        /// </summary>
        private static readonly Dictionary<CombinationType, int> comboObviousness = new Dictionary<CombinationType, int>
        {
            { CombinationType.Invalid, 0 },
            { CombinationType.Line3, 3 },
            { CombinationType.BonusLine, 7 },
            { CombinationType.BonusBomb, 6 },
            { CombinationType.Super, 11 }
        };

        /// <summary>
        /// leftPopularity sums the chosen move's weights over its levels, each level scaled by a
        /// further power of intellectuality; rightPopularity is the same sum averaged over the
        /// other moves.
        /// </summary>
        private static float GetDelay(BotInfo info, FieldInfo.Move move, List<FieldInfo.Move> moves)
        {
            var leftPopularity = 0f;
            var visib = 1f;
            foreach (var combinationType in move.Type)
            {
                leftPopularity += comboObviousness[combinationType] * visib;
                visib *= info.intellectuality;
            }

            var rightPopularity = 0f;
            foreach (var m in moves)
            {
                if (m == move) { continue; }

                visib = 1f;
                foreach (var combinationType in m.Type)
                {
                    rightPopularity += comboObviousness[combinationType] * visib;
                    visib *= info.intellectuality;
                }
            }
            if (moves.Count > 1) { rightPopularity /= moves.Count - 1; }

            // The base is 1.5 plus a random value, plus up to 10 from the ratio of the other
            // moves' popularity to this move's, times PingPong(intellectuality, 0.75). That factor
            // peaks at 0.75 and falls back to 0.5 at 1. Example: equal popularities at
            // intellectuality 0.5 add 5. When leftPopularity is 0, rightPopularity is the divisor.
            var maxDelay = 1.5f + Random.value + Mathf.Lerp(0f, 10f, (rightPopularity / (leftPopularity > 0f ? leftPopularity : rightPopularity)) * UnityEngine.Mathf.PingPong(info.intellectuality, 0.75f));
            // The result lies between about 0.5 to 0.65 of maxDelay (shifted by up to ±0.1 at
            // random) and the full maxDelay. The blend factor is 1 - (1 - enemy health)²; e.g.
            // enemy at full health gives maxDelay, and at half health the factor is 0.75.
            return Mathf.Lerp(maxDelay * (Mathf.Lerp(0.65f, 0.5f, info.intellectuality) + (Random.value - 0.5f) * 0.2f),
                maxDelay * 1f,
                1f - (1f - info.enemy.player.NormalizedHealth) * (1f - info.enemy.player.NormalizedHealth));
        }
    }
}
