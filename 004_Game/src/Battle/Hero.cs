/*
 * Holds one hero's battle state: mana, attack and defense, abilities, item effects and the
 * cancellable effects currently on it. Stat reads pass base values through pairs of flat and
 * percent modifiers, which abilities and effects change through the exposed Modifier properties.
 * Mana changes go through SetMana or the rune helpers, which apply modifiers, clamp to 0..ManaMax
 * and report the applied delta through Actions.Send. The lists of positive and negative effects
 * raise add, remove and cancel events. Synchronize overwrites mana and the damage and mana
 * modifiers with the server's state, logging differences.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Base;

using Local;

using Match3.Game.Utils;
using Match3.Mechanics;
using Match3.Mechanics.Common;
using Match3.Mechanics.Mechanics;

using Mathf = Match3.Mathf;

using Elsarex.Net.Protocol;

namespace Battle
{
    /// <summary>
    /// Герой в составе игрока на боевом поле.
    /// </summary>
    public sealed class Hero {

        #region Способности
        /// <summary>
        /// Effects built in the constructor from each equipped item's base effects, keyed by the
        /// item. Items without base effects have no entry.
        /// </summary>
        private Dictionary<ItemProgress, Effect[]> itemsEffects = new Dictionary<ItemProgress, Effect[]>();
        #endregion

        #region Модификаторы статов
        /// <summary>
        /// Each stat has a flat modifier and a percent modifier, and Modifier.Modify combines both
        /// with a base value.
        /// </summary>
        private Modifier
            modifierManaGetting = new Modifier(),//Способность Жына: Заклинание Тьмы. Частота получения энергии.
            modifierManaGettingPersent = new Modifier(),//Способность Гневх: Точильный камень. Частота получения энергии в процентах.
            modifierManaDeprive = new Modifier(),//Способность Виль: Картечь. Частота отнятия энергии.
            modifierManaDeprivePersent = new Modifier(),//Способность Убы: Гниль. Частота отнятия энергии в процентах.
            modifierManaGettingForRunes = new Modifier(),
            modifierManaGettingForRunesPersent = new Modifier(),
            modifierDamage = new Modifier(),//Способность Кан: Гниль. Урон.
            modifierDamagePersent = new Modifier(),//Способность Вар: Бронебойный снаряд. Урон в процентах.
            modifierAbilityDamage = new Modifier(),//Способность Вар: Заклинание Холода. Урон от способностей.
            modifierAbilityDamagePersent = new Modifier(),//Способность Финаист: Стимулятор. Урон от способностей в процентах.
            modifierPeriodicDamage = new Modifier(),//Способность Нагл: Проклятье. Урон от периодических эффектов.
            modifierPeriodicDamagePersent = new Modifier(),
            modifierHealth = new Modifier(),
            modifierHealthPersent = new Modifier();
        #endregion

        #region Внутренние переменные

        /// <summary>
        /// The private backing delegates start with an empty handler so they can be raised without
        /// a null check. The public events below add and remove handlers under a lock on this hero.
        /// </summary>
        private Hero.OnNegativeAddDelegate OnNegativeEffectAddEvent = (a) => { };
        private Hero.OnNegativeRemoveDelegate OnNegativeEffectRemoveEvent = (a) => { };
        private Hero.OnNegativeCancelDelegate OnNegativeEffectCancelEvent = (a) => { };
        private Hero.OnPositiveAddDelegate OnPositiveEffectAddEvent = (a) => { };
        private Hero.OnPositiveRemoveDelegate OnPositiveEffectRemoveEvent = (a) => { };
        private Hero.OnPositiveCancelDelegate OnPositiveEffectCancelEvent = (a) => { };

        private Local.HeroProgress info;
        private Player owner;

        /// <summary>
        /// Current mana. SetMana and AddManaWithoutModifiers keep it within 0..ManaMax;
        /// SpendManaForAbility lowers it and Synchronize may overwrite it.
        /// </summary>
        private int mana;
        private Ability abilityActive;
        private Ability[] abilityPassive;
        /// <summary>
        /// Returned by AbilityActivationsForLastTurn and zeroed by ResetTurnInfo.
        /// </summary>
        private int abilityActivations;
        /// <summary>
        /// Experience gathered by AddExp during the battle. ApplyExperience reads it without
        /// clearing it.
        /// </summary>
        private float exp;

        /// <summary>
        /// These flags are set from outside through the Can* properties. canGetMana blocks only
        /// mana increases in SetMana, canGetManaForCombo blocks the rune and destroyed-rune gains,
        /// and canAttack makes Attack 0.
        /// </summary>
        private bool canGetMana = true;
        private bool canGetManaForCombo = true;
        private bool canAttack = true;
        /// <summary>
        /// Effects currently on the hero. The cancel methods remove null entries, but their own
        /// loops leave cancelled entries in the list.
        /// </summary>
        private List<ICancellable> negativeAbilities = new List<ICancellable>();
        private List<ICancellable> positiveAbilities = new List<ICancellable>();
        #endregion

        #region Конструкторы
        /// <summary>
        /// Builds one Ability for the active ability and one per passive ability from the hero's
        /// base data. It then creates effects for every equipped item that has base effects and
        /// calls SetItem on each effect with its item.
        /// </summary>
        public Hero(Local.HeroProgress hero, Player playerOwner)
        {
            info = hero;
            owner = playerOwner;
            mana = 0;
            abilityActive = new Ability(hero.BaseHero.AbilityActive, this, playerOwner);
            abilityPassive = new Ability[hero.BaseHero.AbilityPassive.Length];
            for (int i = 0; i < abilityPassive.Length; i++)
            {
                Base.Ability passive = hero.BaseHero.AbilityPassive[i];
                abilityPassive[i] = new Ability(passive, this, playerOwner);
            }

            if (info != null)
                for (int i = 0, n = info.GetItemsCount(); i < n; i++)
                {
                    ItemProgress item = info.GetItem(i);
                    if (item != null && item.BaseItem != null && item.BaseItem.Effects != null)
                    {
                        Effect[] evs = EffectFactory.GetEffects(item.BaseItem.Effects, this, owner, null);
                        for (int j = 0, k = evs.Length; j < k; j++)
                            evs[j].SetItem(item);
                        // Dictionary.Add throws if the same item object appears twice among the
                        // hero's items.
                        itemsEffects.Add(item, evs);
                    }
                }
        }
        #endregion

        #region События
        public delegate void OnNegativeAddDelegate(ICancellable negativeEffect);
        public event OnNegativeAddDelegate OnNegativeEffectAdd 
        {
            add
            {
                lock (this)
                {
                    OnNegativeEffectAddEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    OnNegativeEffectAddEvent -= value;
                }
            }
        }
        public delegate void OnNegativeRemoveDelegate(ICancellable negativeEffect);
        public event OnNegativeRemoveDelegate OnNegativeEffectRemove
        {
            add
            {
                lock (this)
                {
                    OnNegativeEffectRemoveEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    OnNegativeEffectRemoveEvent -= value;
                }
            }
        }
        public delegate void OnNegativeCancelDelegate(ICancellable negativeEffect);
        public event OnNegativeCancelDelegate OnNegativeEffectCancel
        {
            add
            {
                lock (this)
                {
                    OnNegativeEffectCancelEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    OnNegativeEffectCancelEvent -= value;
                }
            }
        }
        public delegate void OnPositiveAddDelegate(ICancellable negativeEffect);
        public event OnPositiveAddDelegate OnPositiveEffectAdd
        {
            add
            {
                lock (this)
                {
                    OnPositiveEffectAddEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    OnPositiveEffectAddEvent -= value;
                }
            }
        }
        public delegate void OnPositiveRemoveDelegate(ICancellable negativeEffect);
        public event OnPositiveRemoveDelegate OnPositiveEffectRemove
        {
            add
            {
                lock (this)
                {
                    OnPositiveEffectRemoveEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    OnPositiveEffectRemoveEvent -= value;
                }
            }
        }
        public delegate void OnPositiveCancelDelegate(ICancellable negativeEffect);
        public event OnPositiveCancelDelegate OnPositiveEffectCancel
        {
            add
            {
                lock (this)
                {
                    OnPositiveEffectCancelEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    OnPositiveEffectCancelEvent -= value;
                }
            }
        }
        #endregion

        #region свойства геро
        /// <summary>Информация о герое персонажа.</summary>
        public Local.HeroProgress Info { get { return info; } }
        /// <summary>Порядковый номер героя-прототипа.</summary>
        public int PrototypeId { get { return Info.BaseHero.Id; } }
        /// <summary>Ссылка на игрока владеющего этим героем.</summary>
        public Player Owner { get { return owner; } }

        public int Mana { get { return mana; } }
        /// <summary>
        /// Zero when there is no progress data, which makes IsManaFull true for any mana value.
        /// </summary>
        public int ManaMax { get { return (info == null) ? 0 : info.Mana; } }
        public float NormalizedMana { get { return (float)mana / ManaMax; } }
        public bool IsManaFull { get { return mana >= ManaMax; } }

        public HeroClass Class { get { return info == null ? HeroClass.None : info.BaseHero.Class; } }

        public Ability AbilityActive { get { return abilityActive; } }
        public Ability[] AbilityPassive { get { return abilityPassive; } }
        public Dictionary<ItemProgress, Effect[]> ItemsEffects { get { return itemsEffects; } }
        
        /// <summary> Базовый урон, без модификаторов.</summary>
        public int BaseAttack
        {
            get
            {
                if (info == null)
                    return 0;
                // Base attack is the hero's own attack plus weapon attack, for example 40 + 15 =
                // 55 before modifiers.
                return info.Attack + info.WeaponAttack;
            }
        }
        public int Attack
        {
            get
            {
                // A hero that cannot attack deals 0 regardless of modifiers.
                if (!canAttack)
                    return 0;

                int x = BaseAttack;

                return Modifier.Modify(x, modifierDamage, modifierDamagePersent);
            }
        }

        /// <summary>
        /// Defense is scaled by the health modifiers, so health buffs raise it. Without progress
        /// data the modifiers apply to a base of 0.
        /// </summary>
        public int Defense
        {
            get
            {
                if(info != null) {
                   return Modifier.Modify(info.Defense, modifierHealth, modifierHealthPersent);
                }

                return Modifier.Modify(0, modifierHealth, modifierHealthPersent);
            }
        }

        public Modifier ModifierDamage { get { return modifierDamage; } }
        public Modifier ModifierDamagePersent { get { return modifierDamagePersent; } }
        public Modifier ModifierAbilityDamage { get { return modifierAbilityDamage; } }
        public Modifier ModifierAbilityDamagePersent { get { return modifierAbilityDamagePersent; } }
        public Modifier ModifierPeriodicDamage { get { return modifierPeriodicDamage; } }
        public Modifier ModifierPeriodicDamagePersent { get { return modifierPeriodicDamagePersent; } }
        public Modifier ModifierHealth { get { return modifierHealth; } }
        public Modifier ModifierHealthPersent { get { return modifierHealthPersent; } }
        public Modifier ModifierManaGetting { get { return modifierManaGetting; } }
        public Modifier ModifierManaGettingPersent { get { return modifierManaGettingPersent; } }
        public Modifier ModifierManaDeprive { get { return modifierManaDeprive; } }
        public Modifier ModifierManaDeprivePersent { get { return modifierManaDeprivePersent; } }
        public Modifier ModifierManaGettingForRunes { get { return modifierManaGettingForRunes; } }
        public Modifier ModifierManaGettingForRunesPersent { get { return modifierManaGettingForRunesPersent; } }

        /// <summary>
        /// False when there is no active ability or it has no mechanics.
        /// </summary>
        public bool IsActiveAbilityParametrized { get { return abilityActive != null && abilityActive.IsParametrized; } }

        public bool CanAttack { get { return canAttack; } set { canAttack = value; } }
        public bool CanGetMana { get { return canGetMana; } set { canGetMana = value; } }
        public bool CanGetManaForCombo { get { return canGetManaForCombo; } set { canGetManaForCombo = value; } }

        public bool CanActivateAbility { get { return AbilityActive != null && AbilityActive.CanActivate; } }
        /// <summary> Количество активаций пассивок на этом герое, после окончания шага.</summary>
        public int AbilityActivationsForLastTurn { get { return abilityActivations; } }

        /// <summary>
        /// Returns a new list, negatives first, then positives. Callers can cancel or remove
        /// entries while iterating it without disturbing the hero's own lists.
        /// </summary>
        public List<ICancellable> AllCancelable
        {
            get
            {
                List<ICancellable> cancelable = new List<ICancellable>(negativeAbilities);
                cancelable.AddRange(positiveAbilities);
                return cancelable;
            }
        }
        #endregion
		
        #region методы
        /// <summary>
        /// Treats value as a target and works on the difference. A gain is scaled by the
        /// mana-getting modifiers and is ignored when canGetMana is false; a loss is scaled by the
        /// mana-deprive modifiers. Take mana 90, ManaMax 100 and value 110: if the modifiers leave
        /// the gain at 20, mana becomes 100 and the event reports 10.
        /// </summary>
        public void SetMana(int value, Actions.ManaEventInitiator initiator)
        {
            int delta = value - mana;

            if (delta == 0 || (delta > 0 && !canGetMana))
                return;

            bool getting;
            if (getting = (delta > 0))
                delta = Modifier.Modify(delta, modifierManaGetting, modifierManaGettingPersent);
            else
                delta = Modifier.Modify(delta, modifierManaDeprive, modifierManaDeprivePersent);

            // Modifiers can reduce the change to nothing, and then no event is sent.
            if (delta == 0)
                return;

            int old = mana;
            // Clamped to 0..ManaMax, as in AddManaWithoutModifiers.
            mana = Mathf.Clamp(mana + delta, 0, ManaMax);
            // Recomputed after clamping so the event reports only the mana that actually changed.
            // A full bar receiving more gives 0 and no event.
            delta = mana - old;
            
            if (delta != 0)
            {
                if (getting)
                    Actions.Send(Actions.ManaEvent.Getting, initiator, this, delta);
                else
                    Actions.Send(Actions.ManaEvent.Deprive, initiator, this, delta);
            }
        }

        /// <summary>
        /// Grants mana for a matched combination: match length times ManaPerRune, divided by div
        /// and rounded up when div is 2 or more. It then passes div 1 so the amount is not divided
        /// twice. For example, 4 runes at 5 mana each with div 3 give ceil(20/3) = 7 before the
        /// rune modifiers. Returns the mana actually gained, or 0 when combo mana is blocked or
        /// match is null.
        /// </summary>
        public int AddManaForRunes(Combination match, int div)
        {
            if (canGetManaForCombo && match != null)
            {
                Actions.ManaEventInitiator sceneEvent;
                // The combination type only selects the initiator reported with the mana event.
                switch (match.Type)
                {
                    case CombinationType.Line3:
                        sceneEvent = Actions.ManaEventInitiator.ComboMatch3;
                        break;
                    case CombinationType.BonusLine:
                        sceneEvent = Actions.ManaEventInitiator.ComboBonusLine;
                        break;
                    case CombinationType.BonusBomb:
                        sceneEvent = Actions.ManaEventInitiator.ComboBonusBomb;
                        break;
                    case CombinationType.Super:
                        sceneEvent = Actions.ManaEventInitiator.ComboSuper;
                        break;
                    default:
                        sceneEvent = Actions.ManaEventInitiator.Unknown;
                        break;
                }

                int old = mana;
                int delta = match.Length * PlayerSettings.Instance.ManaPerRune;
                AddManaForRunesWithModifiers(div >= 2 ? Mathf.CeilToInt((float)delta / div) : delta, sceneEvent, 1);
                return mana - old;
            }

            return 0;
        }

        /// <summary>
        /// Unlike AddManaForRunes, the division by div is left to AddManaForRunesWithModifiers.
        /// Returns the mana gained, which can be less than requested after clamping.
        /// </summary>
        public int AddManaForDestroyedRunes(int runes, int div)
        {
            int old = mana;
            if (canGetManaForCombo)
                AddManaForRunesWithModifiers(runes * PlayerSettings.Instance.ManaPerRune,
                    Actions.ManaEventInitiator.DestroyRunes, div);
            return mana - old;
        }

        /// <summary>
        /// Conversions are credited exactly like destroyed runes, including the DestroyRunes
        /// initiator.
        /// </summary>
        public int AddManaForConversion(int runes, int div)
        {
            return AddManaForDestroyedRunes(runes, div);
        }

        /// <summary>
        /// Adds or removes mana bypassing all modifiers and the canGetMana flag. The parameter
        /// shadows the field, hence this.mana below.
        /// </summary>
        public void AddManaWithoutModifiers(int mana, Actions.ManaEventInitiator initiator)
        {
            if (mana == 0)
                return;

            // Clamped to 0..ManaMax; the event reports the applied amount.
            int old = this.mana;
            this.mana = Mathf.Clamp(this.mana + mana, 0, ManaMax);
            mana = this.mana - old;
            if (mana == 0)
                return;

            if (mana > 0)
                Actions.Send(Actions.ManaEvent.Getting, initiator, this, mana);
            else
                Actions.Send(Actions.ManaEvent.Deprive, initiator, this, mana);
        }

        public void AddExp(float exp)
        {
            this.exp += exp;
        }

        /// <summary>
        /// Floors exp times multiplier and adds that amount to the hero's progress after the
        /// owner's experience modifiers. The return value is the amount before those modifiers; exp
        /// 12.5 with multiplier 1.5 gives floor(18.75) = 18.
        /// </summary>
        public int ApplyExperience(float multiplier)
        {
            int experience = Mathf.FloorToInt(exp * multiplier);
            info.Expirience += Modifier.Modify(
                experience, 
                Owner.ModifierExperience, 
                Owner.ModifierExperiencePersent
            );

            return experience;
        }

        /// <summary>
        /// The first argument becomes the target if it is a Hero; anything else, or no argument,
        /// means no target. Mana is not spent here.
        /// </summary>
        public bool ActivateActiveAbility(params object[] args)
        {
            if (abilityActive == null) return false;
            if (!abilityActive.CanActivate) return false;
            abilityActive.Apply(args.Length > 0 ? args[0] as Battle.Hero : null);
            
            return true;
        }

        /// <summary>
        /// Spends only when mana covers the full cost, and reports the spend as a negative delta. A
        /// cost above current mana leaves mana unchanged and returns false.
        /// </summary>
        public bool SpendManaForAbility(int cost)
        {
            if (mana >= cost)
            {
                mana -= cost;
                Actions.Send(Actions.ManaEvent.Spend, Actions.ManaEventInitiator.ActivateActiveAbility, this, -cost);
                return true;
            }
            return false;
        }
		
        /// <summary>
        /// Queues a base-damage entry using the current Attack, from this hero's side to the enemy
        /// side, listing this hero as the only source.
        /// </summary>
        public void DealDamage() 
        {	
            HealthManager.Instance.Add(
                new HealthManager.DamageInfo(
                    HealthManager.DamageType.BaseDamage, 
                    Attack, 
                    Game.Instance.GetPlayerType(owner), 
                    Game.Instance.GetPlayerType(Game.Instance.GetEnemyOf(owner)), 
                    true, 
                    new List<Hero>(new Hero[] { this })
                )
            );
        }

        public void ResetTurnInfo()
        {
            abilityActivations = 0;
        }

        /// <summary>
        /// Divides by div, rounding up, when div is 2 or more, then applies the rune modifiers; for
        /// example 10 with div 4 gives ceil(2.5) = 3. Results below 1 are dropped. The rest goes
        /// through SetMana, so the general mana-getting modifiers and canGetMana also apply.
        /// </summary>
        public void AddManaForRunesWithModifiers(int delta, Actions.ManaEventInitiator initiator, int div = 1)
        {
            if (delta == 0)
                return;

            delta = div >= 2 ? Mathf.CeilToInt((float)delta/div) : delta;

            delta = Modifier.Modify(delta, modifierManaGettingForRunes, modifierManaGettingForRunesPersent);

            if (delta < 1)
                return;

            SetMana(mana + delta, initiator);
        }

        /// <summary>Добавить негативный эффект в список у эффектов висящих на герое.</summary>
        public void AddNegative(ICancellable negative)
        {
            // Null is ignored. The list is not checked, so the same effect can be added more than
            // once.
            if (negative == null)
                return;
            negativeAbilities.Add(negative);

            OnNegativeEffectAddEvent(negative);
        }
        public void RemoveNegative(ICancellable negative)
        {
            if (negative == null)
                return;
            // Effects not in the list are ignored without an event. List.Remove takes out only the
            // first occurrence.
            if (!negativeAbilities.Contains(negative))
                return;

            negativeAbilities.Remove(negative);

            OnNegativeEffectRemoveEvent(negative);
        }
        public void CancelNegatives()
        {
            // Walks backwards so that removing a null entry by index does not shift the entries
            // still to visit. Each live effect is cancelled and the cancel event is raised for it.
            for (int i = negativeAbilities.Count - 1; i > -1; i--)
            {
                ICancellable ability = negativeAbilities[i];
                if (ability == null)
                {
                    negativeAbilities.RemoveAt(i);
                    continue;
                }
                ability.Cancel();

                OnNegativeEffectCancelEvent(ability);
            }
        }


        /// <summary>Добавить положительный эффект в список у эффектов висящих на герое.</summary>
        public void AddPositive(ICancellable positive)
        {
            if (positive == null)
                return;
            positiveAbilities.Add(positive);

            OnPositiveEffectAddEvent(positive);
        }
        public void RemovePositive(ICancellable positive)
        {
            if (positive == null)
                return;
            if (!positiveAbilities.Contains(positive))
                return;

            positiveAbilities.Remove(positive);

            OnPositiveEffectRemoveEvent(positive);
        }
        public void CancelPositives()
        {
            // Same backward walk as CancelNegatives, over the positive effects.
            for (int i = positiveAbilities.Count - 1; i > -1; i--)
            {
                ICancellable ability = positiveAbilities[i];
                if (ability == null)
                {
                    positiveAbilities.RemoveAt(i);
                    continue;
                }
                ability.Cancel();

                OnPositiveEffectCancelEvent(ability);
            }
        }
        #endregion

        #region Синхронизация

        /// <summary>
        /// Makes the client match the server. A null state is only logged; a differing mana value
        /// is logged with both numbers and overwritten without a mana event. The ten listed
        /// modifiers each synchronise themselves. Pass a null log to skip logging.
        /// </summary>
        internal void Synchronize(HeroState heroState, string logPrefix, StringBuilder log)
        {
            // Label made of the prefix, the hero's item name and its id in parentheses, used to
            // tag every log line.
            string source = logPrefix + Info.BaseHero.ItemName + "(" + Info.BaseHero.Id + ")";

            if (heroState == null)
            {
                if (log != null)
                {
                    log.Append(source);
                    log.Append(".Synchronize(null)\n");
                }
                return;
            }

            if (heroState.mana != mana)
            {
                if (log != null)
                {
                    log.Append(source);
                    log.Append(".mana are different: ");
                    log.Append("client = ");
                    log.Append(mana);
                    log.Append("; server = ");
                    log.Append(heroState.mana);
                    log.Append('\n');
                }
                mana = heroState.mana;
            }

            modifierAbilityDamage.Synchronize(heroState.modifierAbilityDamage, source + ".modifierAbilityDamage", log);
            modifierAbilityDamagePersent.Synchronize(heroState.modifierAbilityDamagePersent, source + ".modifierAbilityDamagePersent", log);
            modifierDamage.Synchronize(heroState.modifierDamage, source + ".modifierDamage", log);
            modifierDamagePersent.Synchronize(heroState.modifierDamagePersent, source + ".modifierDamagePersent", log);
            modifierManaDeprive.Synchronize(heroState.modifierManaDeprive, source + ".modifierManaDeprive", log);
            modifierManaDeprivePersent.Synchronize(heroState.modifierManaDeprivePersent, source + ".modifierManaDeprivePersent", log);
            modifierManaGetting.Synchronize(heroState.modifierManaGetting, source + ".modifierManaGetting", log);
            modifierManaGettingPersent.Synchronize(heroState.modifierManaGettingPersent, source + ".modifierManaGettingPersent", log);
            modifierManaGettingForRunes.Synchronize(heroState.modifierManaGettingForRunes, source + ".modifierManaGettingForRunes", log);
            modifierManaGettingForRunesPersent.Synchronize(heroState.modifierManaGettingForRunesPersent, source + ".modifierManaGettingForRunesPersent", log);
        }

        #endregion

        public override string ToString()
        {
            // Falls back to "unknown" and "null" so it can describe a hero with missing data.
            return  "Герой #" + (info != null && info.BaseHero != null ? info.BaseHero.Id.ToString() : "unknown")
                    + " игрока " + (Owner != null ? Owner.GetType().ToString() : "null");
        }
    }
}
