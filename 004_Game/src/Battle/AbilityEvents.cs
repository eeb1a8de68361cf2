/*
 * Collects game signals (damage, rune creation and destruction, mana changes, turn starts and
 * ends, combinations and ability activations), wraps each in an Event object and delivers it to
 * the abilities and ability mechanics of both squads. Initialize must run while the Game singleton
 * holds both players. It fills the subscriber list first, then hooks the static Actions events and
 * the turn events, applies item effects and broadcasts the battle-start event. Send orders
 * delivery so that damage mechanics see an event before the other subscribers do. Halt empties the
 * list and removes the hooks.
 */
using System;
using System.Collections.Generic;
using Base;
using Match3;
using Match3.Mechanics.Common;
using Match3.Mechanics.Events;
using Match3.Mechanics.Runes;

namespace Battle
{
    public sealed class AbilityEvents
    {
        /// <summary>
        /// Holds every registered ability and its mechanics for both squads, player first, in the
        /// order SubscribePlayer adds them. Send walks it by index, so list order is delivery order
        /// within each pass.
        /// </summary>
        private List<ISubscriber> subscribers = new List<ISubscriber>(10);

        /// <summary>
        /// Anything Send can deliver to; SubscribePlayer stores both an Ability and its Mechanics
        /// as this type.
        /// </summary>
        public interface ISubscriber
        {
            void OnEvent(Event @event);
        }

        public void Initialize()
        {
            // Abilities are registered before SubscribeOnGameEvents runs, because that call ends
            // by broadcasting the battle-start event, which would otherwise reach an empty list.
            SubscribePlayer(SingletonBehaviour<Game>.Instance.Player);
            SubscribePlayer(SingletonBehaviour<Game>.Instance.Enemy);
            SubscribeOnGameEvents();
        }

        /// <summary>
        /// Empties the subscriber list and removes the game event handlers added during
        /// Initialize.
        /// </summary>
        public void Halt()
        {
            subscribers.Clear();

            Actions.OnDamage -= Actions_OnDamage;
            Actions.OnActionRune -= Actions_OnActionRune;
            Actions.OnDestroy -= Actions_OnDestroy;
            Actions.OnManaDeprive -= Actions_OnManaChange;
            Actions.OnManaGetting -= Actions_OnManaChange;
            Actions.OnManaSpend -= Actions_OnManaChange;
            // If the Game instance is already gone, only the static Actions handlers are removed
            // and the turn hooks are left as they are.
            var game = SingletonBehaviour<Game>.Instance;
            if (game == null)
                return;
            game.OnTurnStart -= Game_Instance_OnTurnStart;
            if (game.Player != null)
                game.Player.OnTurnEnd -= Player_OnTurnEnd;
            if (game.Enemy != null)
                game.Enemy.OnTurnEnd -= Enemy_OnTurnEnd;
        }

        /// <summary>
        /// Sends two events per combination. The first is a CombinationCollectedEvent for the
        /// active player with the opponent's squad. The second is a RunesDestroyedEvent counting
        /// the combination's length under its class, so listeners counting destroyed runes also see
        /// runes removed by combinations.
        /// </summary>
        public void OnCombination(Match3.Mechanics.Mechanics.Combination obj, int mana, List<Hero> manaReceiver)
        {
            Send(new CombinationCollectedEvent(obj.Class, SingletonBehaviour<Game>.Instance.ActivePlayer, mana, obj.Length, SingletonBehaviour<Game>.Instance.GetEnemyOf(SingletonBehaviour<Game>.Instance.ActivePlayer).Squad, obj.Handmade, manaReceiver));
            Send(new RunesDestroyedEvent(SingletonBehaviour<Game>.Instance.ActivePlayer, obj.Class, obj.Length));
        }

        public void OnActiveAbility(Hero obj, bool isActiveAbility, Hero target = null)
        {
            // The event always carries the hero's active ability, even when isActiveAbility is
            // false; target stays null unless given.
            Send(new ActivateAbilityEvent(obj.Owner, obj, obj.AbilityActive, isActiveAbility, target));
        }

        public void SwitchTurn(Player player)
        {
            Send(new SwitchTurnEvent(player));
        }

        /// <summary>
        /// For every non-null hero, adds each passive ability and the active ability together with
        /// its mechanics, as two consecutive subscribers. An ability whose mechanics is null is
        /// skipped entirely and never receives events.
        /// </summary>
        private void SubscribePlayer(Player player)
        {
            foreach (Hero hero in player.Squad)
            {
                if (hero != null)
                {
                    foreach (Ability passiveAbility in hero.AbilityPassive)
                    {
                        if (passiveAbility != null && passiveAbility.Mechanics != null)
                        {
                            subscribers.Add(passiveAbility);
                            subscribers.Add(passiveAbility.Mechanics);
                        }
                    }

                    if (hero.AbilityActive != null && hero.AbilityActive.Mechanics != null)
                    {
                        subscribers.Add(hero.AbilityActive);
                        subscribers.Add(hero.AbilityActive.Mechanics);
                    }
                }
            }
        }

        /// <summary>
        /// Hooks turn end on both players, turn start on the game, and damage, rune action, destroy
        /// and all three mana events on Actions. Item effects are applied before the battle-start
        /// broadcast, so they are already in force when abilities react to it.
        /// </summary>
        private void SubscribeOnGameEvents()
        {
            Actions.OnDamage += Actions_OnDamage;
            SingletonBehaviour<Game>.Instance.Player.OnTurnEnd += Player_OnTurnEnd;
            SingletonBehaviour<Game>.Instance.Enemy.OnTurnEnd += Enemy_OnTurnEnd;
            Actions.OnActionRune += Actions_OnActionRune;
            Actions.OnDestroy += Actions_OnDestroy;
            SingletonBehaviour<Game>.Instance.OnTurnStart += Game_Instance_OnTurnStart;
            // All three mana events share one handler, since the resulting event carries only the
            // affected hero.
            Actions.OnManaDeprive += new Action<Actions.ManaEvent, Actions.ManaEventInitiator, Hero, int>(Actions_OnManaChange);
            Actions.OnManaGetting += new Action<Actions.ManaEvent, Actions.ManaEventInitiator, Hero, int>(Actions_OnManaChange);
            Actions.OnManaSpend += new Action<Actions.ManaEvent, Actions.ManaEventInitiator, Hero, int>(Actions_OnManaChange);

            ExecuteItemsEffects();
            Send(new FightBegunEvent(AbilityMechanics.EventType.BATTLE_START));
        }

        /// <summary>
        /// Only Local maps to the player's turn start; every other PlayerType value is treated as
        /// the enemy's.
        /// </summary>
        private void Game_Instance_OnTurnStart(Game.PlayerType obj)
        {
            switch (obj)
            {
                case Game.PlayerType.Local:
                    Player_OnTurnStart();
                    break;

                default:
                    Enemy_OnTurnStart();
                    break;
            }
        }

        /// <summary>
        /// Battle-start goes to each subscriber once, in list order. Any other event goes out in
        /// two passes: first to AbilityMechanics subscribers whose ability has IsDamage set, then
        /// to all the rest, including Ability objects. The count is read once per pass, so
        /// subscribers added during delivery are not reached in that pass.
        /// </summary>
        private void Send(Event @event)
        {
            if (@event.EventType == AbilityMechanics.EventType.BATTLE_START)
            {
                for (int i = 0, iEnd = subscribers.Count; i < iEnd; i++)
                {
                    subscribers[i].OnEvent(@event);
                }
            }
            else
            {
                for (int i = 0, iEnd = subscribers.Count; i < iEnd; i++)
                {
                    ISubscriber subscriber = subscribers[i];
                    if (subscriber is AbilityMechanics
                         && (subscriber as AbilityMechanics).Ability.IsDamage == true)
                    {
                        subscribers[i].OnEvent(@event);
                    }
                }

                for (int i = 0, iEnd = subscribers.Count; i < iEnd; i++)
                {
                    ISubscriber subscriber = subscribers[i];
                    if (!(subscriber is AbilityMechanics)
                        || (subscriber as AbilityMechanics).Ability.IsDamage == false)
                    {
                        subscribers[i].OnEvent(@event);
                    }
                }
            }
        }

        private void Actions_OnManaChange(Actions.ManaEvent arg1, Actions.ManaEventInitiator arg2, Hero arg3, int arg4)
        {
            Send(new ManaChangedEvent(arg3));
        }

        /// <summary>
        /// Only the creation of a rune on a bonus or super cell produces an event. Ordinary runes,
        /// other action types, or a missing cell or rune are ignored.
        /// </summary>
        private void Actions_OnActionRune(Match3.Mechanics.Events.Rune obj)
        {
            if (obj.ActionType == Match3.Mechanics.Events.Rune.Type.CreateInstance && obj.Cell != null && obj.Cell.Rune != null)
            {
                if (obj.Cell.IsBonus || obj.Cell.IsSuper)
                {
                    Send(new RuneCreatedEvent(obj.Cell.Rune));
                }
            }
        }

        private void Enemy_OnTurnStart()
        {
            Send(new StartTurnEvent(SingletonBehaviour<Game>.Instance.Enemy));
        }

        private void Player_OnTurnStart()
        {
            Send(new StartTurnEvent(SingletonBehaviour<Game>.Instance.Player));
        }

        private void Actions_OnDestroy(Match3.Mechanics.Events.Destroy obj)
        {
            #region get all colors and number of runes of that color from event
            // Checks each HeroClass value and sends one RunesDestroyedEvent per class with a
            // nonzero count, all credited to the active player. For example, three runes of one
            // class and two of another give two events, with amounts 3 and 2.
            foreach (HeroClass heroClass in Enum.GetValues(typeof(HeroClass)))
            {
                int amount = 0;
                foreach (Match3.Mechanics.Runes.Rune rune in obj.Runes)
                {
                    if (rune.Class == heroClass)
                    {
                        amount++;
                    }
                }

                if (amount > 0)
                {
                    Send(new RunesDestroyedEvent(SingletonBehaviour<Game>.Instance.ActivePlayer, heroClass, amount));
                }
            }
            #endregion
        }

        private void Enemy_OnTurnEnd()
        {
            Send(new FinishTurnEvent(SingletonBehaviour<Game>.Instance.Enemy));
        }

        private void Player_OnTurnEnd()
        {
            Send(new FinishTurnEvent(SingletonBehaviour<Game>.Instance.Player));
        }

        private void Actions_OnDamage(HealthManager.DamageInfo obj)
        {
            // Resolves both players from the damage info and maps the damage type to a cause. Base
            // damage counts as combination, additional and ability damage as ability, weapon as
            // weapon, and anything else as ANY. The reported class is the first damaged hero's, or
            // None when the hero list is empty.
            Player attackers = SingletonBehaviour<Game>.Instance.GetPlayer(obj.InitiatorPlayer);
            Player targets = SingletonBehaviour<Game>.Instance.GetPlayer(obj.TargetPlayer);

            OnDamageMechanics.DamageCause cause;
            switch (obj.Action)
            {
                case HealthManager.DamageType.BaseDamage:
                    cause = OnDamageMechanics.DamageCause.COMBINATION;
                    break;
                case HealthManager.DamageType.AdditionalDamage:
                case HealthManager.DamageType.AbilityDamage:
                    cause = OnDamageMechanics.DamageCause.ABILITY;
                    break;
                case HealthManager.DamageType.Weapon:
                    cause = OnDamageMechanics.DamageCause.WEAPON;
                    break;
                default:
                    cause = OnDamageMechanics.DamageCause.ANY;
                    break;
            }
            Send(new DamageDealtEvent(attackers, targets, obj.Value, attackers.Squad, targets.Squad, cause, obj.Heroes.Count <= 0 ? HeroClass.None : obj.Heroes[0].Class)); // targets & attackers set as whole squad because or effects targeting squad. Not the best solution.
        }

        /// <summary>
        /// Applies every effect of every item held by each non-null hero of both squads, player
        /// first. Each effect gets ItemEquippedArgs naming the item it belongs to.
        /// </summary>
        private void ExecuteItemsEffects()
        {
            ExecuteItemsEffects(SingletonBehaviour<Game>.Instance.Player);
            ExecuteItemsEffects(SingletonBehaviour<Game>.Instance.Enemy);
        }

        private void ExecuteItemsEffects(Player player)
        {
            foreach (Hero hero in player.Squad)
            {
                if (hero != null)
                {
                    ExecuteItemsEffects(hero);
                }
            }
        }

        private void ExecuteItemsEffects(Hero hero)
        {
            foreach (var itemAndEffects in hero.ItemsEffects)
            {
                foreach (Effect effect in itemAndEffects.Value)
                {
                    effect.Apply(new ItemEquippedArgs(itemAndEffects.Key), true);
                }
            }
        }
    }
}
