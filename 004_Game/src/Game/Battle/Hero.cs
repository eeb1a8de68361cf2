/*
 * Tracks one battle hero's state, and the ability mechanics that run its active and passive
 * abilities over several turns. Hero keeps the hero's mana within 0..ManaMax, holds flat and
 * percent modifier pairs for mana, damage and health, builds item effects when it is constructed,
 * and keeps lists of positive and negative cancellable effects that raise events when they change.
 * Rune mana takes this path: AddManaForRunes or AddManaForDestroyedRunes, then
 * AddManaForRunesWithModifiers (division, rune modifiers, FitToLimit), then SetMana (getting or
 * deprive modifiers, clamp, Actions.Send). Synchronize overwrites mana and every modifier from a
 * server HeroState. Each AbilityMechanics receives events through AbilityEvents.ISubscriber, and
 * the continuous subclasses count down Turns on SWITCH_TURN and react to their configured event
 * while Turns is above zero.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.Common;
using Game.Settings;
using Mechanics = Game.Settings.AbilityMechanics;

using Match3.Mechanics;
using Local;
using System.Text;
using Match3.Common;

namespace Game.Battle
{
    /// <summary>
    /// Owns one hero's battle numbers for a single match. It is built once per hero from its
    /// progress data and owning player, and is then changed by mana calls, ability mechanics and
    /// server synchronization.
    /// </summary>
    public sealed class Hero
    {
        #region Events
        /// <summary>
        /// Each event starts with an empty lambda, so the Add, Remove and Cancel methods can invoke
        /// it directly without a null check, even when nothing has subscribed.
        /// </summary>
        public delegate void OnNegativeAddDelegate(ICancellable negativeEffect);
        public event OnNegativeAddDelegate OnNegativeEffectAdd = (ICancellable a) => { };
        public delegate void OnNegativeRemoveDelegate(ICancellable negativeEffect);
        public event OnNegativeRemoveDelegate OnNegativeEffectRemove = (ICancellable a) => { };
        public delegate void OnNegativeCancelDelegate(ICancellable negativeEffect);
        public event OnNegativeCancelDelegate OnNegativeEffectCancel = (ICancellable a) => { };

        public delegate void OnPositiveAddDelegate(ICancellable negativeEffect);
        public event OnPositiveAddDelegate OnPositiveEffectAdd = (ICancellable a) => { };
        public delegate void OnPositiveRemoveDelegate(ICancellable negativeEffect);
        public event OnPositiveRemoveDelegate OnPositiveEffectRemove = (ICancellable a) => { };
        public delegate void OnPositiveCancelDelegate(ICancellable negativeEffect);
        public event OnPositiveCancelDelegate OnPositiveEffectCancel = (ICancellable a) => { };
        #endregion

        /// <summary>
        /// Filled only in the constructor, with one entry for each item that has effect data.
        /// Dictionary.Add throws if the same ItemProgress shows up twice.
        /// </summary>
        private Dictionary<ItemProgress, Effect[]> itemsEffects = new Dictionary<ItemProgress, Effect[]>();
        /// <summary>
        /// Only grows, through AddSquadEffect. Callers read it through SquadEffects.
        /// </summary>
        private List<Effect> squadEffects = new List<Effect>();

        // Настоящие значения полей
        private HeroProgress info;
        private Player owner;
        /// <summary>
        /// The clamped paths keep this in 0..ManaMax. SpendManaForAbility subtracts only when there
        /// is enough mana, and Synchronize copies the server value as it is.
        /// </summary>
        private int mana;
        private Ability abilityActive;
        private Ability[] abilityPassive;

        // Модификаторы характеристик
        private Modifier modifierManaGetting;
        /// <summary>
        /// Each stat has a flat modifier and a percent modifier. Modifier.Modify always receives
        /// them as a pair, so any change to a stat must update both members of the pair.
        /// </summary>
        private Modifier modifierManaGettingPersent;
        private Modifier modifierManaDeprive;
        private Modifier modifierManaDeprivePersent;

        private Modifier modifierManaGettingForRunes;
        private Modifier modifierManaGettingForRunesPersent;

        private Modifier modifierDamage;
        private Modifier modifierDamagePersent;
        private Modifier modifierAbilityDamage;
        private Modifier modifierAbilityDamagePersent;
        private Modifier modifierPeriodicDamage;
        private Modifier modifierPeriodicDamagePersent;

        private Modifier modifierHealth;
        private Modifier modifierHealthPersent;

        // События, которые останавливают процесс добычи маны
        private bool canGetMana = true;
        private bool canGetManaForCombo = true;
        private bool canAttack = true;

        /// <summary>
        /// Cleared by ResetTurnInfo and exposed as AbilityActivationsForLastTurn.
        /// </summary>
        private int abilityActivations;
        /// <summary>
        /// Cancellable effects that currently act on this hero. AddNegative and AddPositive allow
        /// the same entry twice, and each one fires its matching event.
        /// </summary>
        private List<ICancellable> negativeAbilities = new List<ICancellable>();
        private List<ICancellable> positiveAbilities = new List<ICancellable>();
        private float exp;

        public Hero(HeroProgress hero, Player playerOwner)
        {
            // Each modifier gets a label made of the owner's runtime type name and the localized
            // hero name with line breaks removed, so its log lines show which side and which hero
            // they belong to.
            var logprefix = playerOwner.GetType().Name + ".(" + Localization.Localizer.Instance.Localize(hero.Settings.ItemName).Replace("\n", string.Empty) + ").";
            modifierManaGetting = new Modifier(logprefix + "modifierManaGetting");
            modifierManaGettingPersent = new Modifier(logprefix + "modifierManaGettingPersent");
            modifierManaDeprive = new Modifier(logprefix + "modifierManaDeprive");
            modifierManaDeprivePersent = new Modifier(logprefix + "modifierManaDeprivePersent");
            modifierManaGettingForRunes = new Modifier(logprefix + "modifierManaGettingForRunes");
            modifierManaGettingForRunesPersent = new Modifier(logprefix + "modifierManaGettingForRunesPersent");
            modifierDamage = new Modifier(logprefix + "modifierDamage");
            modifierDamagePersent = new Modifier(logprefix + "modifierDamagePersent");
            modifierAbilityDamage = new Modifier(logprefix + "modifierAbilityDamage");
            modifierAbilityDamagePersent = new Modifier(logprefix + "modifierAbilityDamagePersent");
            modifierPeriodicDamage = new Modifier(logprefix + "modifierPeriodicDamage");
            modifierPeriodicDamagePersent = new Modifier(logprefix + "modifierPeriodicDamagePersent");
            modifierHealth = new Modifier(logprefix + "modifierHealth");
            modifierHealthPersent = new Modifier(logprefix + "modifierHealthPersent");
            //Выставляем стартовые родителевые параметры
            info = hero;
            owner = playerOwner;
            //Выставляем маны - 0
            mana = 0;
            //Инициализируем способности
            abilityActive = new Ability(hero.Settings.AbilityActive, this, playerOwner);
            // Builds one Ability for each passive setting, in the same order as the settings
            // array.
            abilityPassive = new Ability[hero.Settings.AbilityPassive.Length];
            for (int i = 0; i < abilityPassive.Length; i++)
            {
                var setting = hero.Settings.AbilityPassive[i];
                abilityPassive[i] = new Ability(setting, this, playerOwner);
            }
            //Инициализация эффектов
            if (info != null)
            {
                int count = info.GetItemsCount();
                for (int i = 0; i < count; i++)
                {
                    ItemProgress item = info.GetItem(i);
                    if (item == null || item.Settings == null) continue;
                    var effectsData = item.Settings.Effects;
                    if (effectsData != null)
                    {
                        // Item effects are created with no owning mechanics (the null argument).
                        // Each one is then tagged with its item so it can tell which item produced
                        // it.
                        var effects = EffectFactory.GetEffects(effectsData, this, owner, null);
                        int t = 0;
                        int effectCount = effects.Length;
                        while (t < effectCount)
                        {
                            effects[t].SetItem(item);
                            t++;
                        }
                        itemsEffects.Add(item, effects);
                    }

                }
            }
        }

        #region Properties
        public Local.HeroProgress Info { get { return info; } }

        public int PrototypeId { get { return Info.Settings.Id; } }

        public Player Owner { get { return owner; } }

        public int Mana { get { return mana; } }

        /// <summary>
        /// Falls back to 0 when there is no progress data, which makes IsManaFull true and
        /// NormalizedMana undefined.
        /// </summary>
        public int ManaMax { get { return info != null ? info.Mana : 0; } }

        /// <summary>
        /// Uses float division, so a ManaMax of 0 gives NaN or infinity instead of throwing.
        /// </summary>
        public float NormalizedMana { get { return mana / (float)ManaMax; } }

        public bool IsManaFull { get { return mana >= ManaMax; } }

        public Match3.Common.HeroClass Class { get { return info != null ? info.Settings.Class : Match3.Common.HeroClass.None; } }

        public Ability AbilityActive { get { return abilityActive; } }

        public Ability[] AbilityPassive { get { return abilityPassive; } }

        public Dictionary<ItemProgress, Effect[]> ItemsEffects { get { return itemsEffects; } }

        public IEnumerable<Effect> SquadEffects { get { return squadEffects; } }

        public int BaseAttack { get { return info != null ? info.Attack + info.WeaponAttack : 0; } }

        public bool IsVulnerableForBigBoss
        {
            get;
            set;
        }

        /// <summary>
        /// Returns 0 while CanAttack is false, and in that case the damage modifiers are not
        /// applied. Otherwise the base attack plus weapon attack goes through the flat and percent
        /// damage modifiers.
        /// </summary>
        public int Attack
        {
            get
            {
                if (!canAttack)
                {
                    return 0;
                }
                int baseAttack = BaseAttack;
                return Modifier.Modify(baseAttack, modifierDamage, modifierDamagePersent);
            }
        }

        /// <summary>
        /// Defense is scaled by the health modifiers. With no progress data the modifiers are
        /// applied to 0, so a flat health bonus can still make the result non-zero.
        /// </summary>
        public int Defense
        {
            get
            {
                return info != null
                    ? Modifier.Modify(info.Defense, modifierHealth, modifierHealthPersent)
                    : Modifier.Modify(0, modifierHealth, modifierHealthPersent);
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

        public bool IsActiveAbilityParametrized { get { return abilityActive != null ? abilityActive.IsParametrized : false; } }
        //можно ли атаковать
        public bool CanAttack { get { return canAttack; } set { canAttack = value; } }
        //может ли герой получать ману при обычном ударе
        public bool CanGetMana { get { return canGetMana; } set { canGetMana = value; } }
        //может ли герой получать ману при комбинациях рун
        public bool CanGetManaForCombo { get { return canGetManaForCombo; } set { canGetManaForCombo = value; } }

        public bool CanActivateAbility { get { return AbilityActive != null && AbilityActive.CanActivate; } }

        // Количество активаций способности за предыдущий ход
        public int AbilityActivationsForLastTurn { get { return abilityActivations; } }

        /// <summary>
        /// Builds a new list on every call, with negatives first and then positives. Callers can
        /// change the result without touching the hero's own lists.
        /// </summary>
        public List<ICancellable> AllCancelable
        {
            get
            {
                List<ICancellable> all = new List<ICancellable>(negativeAbilities);
                all.AddRange(positiveAbilities);
                return all;
            }
        }

        #endregion

        #region Методы модификации значений

        // Изменение маны
        public void SetMana(int value, Actions.ManaEventInitiator initiator)
        {
            // value is the target mana, not an amount. Example: mana 10, value 16 gives a raw
            // delta of 6. Suppose the getting modifiers turn that into 9; with ManaMax 12 the
            // clamp stores 12, and the Getting event reports the real change of 2.
            int delta = value - mana;
            // CanGetMana blocks only gains. Losses still go through the deprive modifiers while it
            // is false.
            if (delta == 0 || (delta > 0 && !canGetMana))
                return;

            bool isPositive;
            // The direction comes from the raw delta before modification. That direction chooses
            // both the modifier pair and which event is sent, even if a modifier later changes the
            // delta's sign.
            if (isPositive = delta > 0)
                delta = Modifier.Modify(delta, modifierManaGetting, modifierManaGettingPersent);
            else
                delta = Modifier.Modify(delta, modifierManaDeprive, modifierManaDeprivePersent);

            if (delta == 0)
                return;

            int old = mana;
            mana = Mathf.Clamp(mana + delta, 0, ManaMax);
            // delta is recomputed after the clamp so the event reports only the mana that actually
            // changed. When the clamp absorbs all of it, no event is sent.
            delta = mana - old;
            if (delta != 0)
            {
                if (isPositive)
                {
                    Actions.Send(Actions.ManaEvent.Getting, initiator, this, delta);
                }
                else
                {
                    Actions.Send(Actions.ManaEvent.Deprive, initiator, this, delta);
                }
            }
        }


        /// <summary>
        /// Converts a collected combination into mana and returns the change that actually
        /// happened. The division is done here, so the next call receives div 1. Example: Length 4
        /// with ManaPerRune 3 gives 12; with div 5 this becomes CeilToInt(2.4) = 3 before the rune
        /// modifiers.
        /// </summary>
        public int AddManaForRunes(Combination match, int div)
        {
            if (!canGetManaForCombo || match == null)
            {
                return 0;
            }
            Actions.ManaEventInitiator initiator;
            // Only the event initiator depends on the combination type. Any type not listed is
            // reported as Unknown and still grants mana.
            switch (match.Type)
            {
                case CombinationType.Line3:
                    initiator = Actions.ManaEventInitiator.ComboMatch3;
                    break;
                case CombinationType.BonusLine:
                    initiator = Actions.ManaEventInitiator.ComboBonusLine;
                    break;
                case CombinationType.BonusBomb:
                    initiator = Actions.ManaEventInitiator.ComboBonusBomb;
                    break;
                case CombinationType.Super:
                    initiator = Actions.ManaEventInitiator.ComboSuper;
                    break;
                default:
                    initiator = Actions.ManaEventInitiator.Unknown;
                    break;
            }

            var old = mana;
            var delta = match.Length * SingletonBehaviour<PlayerSettings>.Instance.ManaPerRune;
            AddManaForRunesWithModifiers(div < 2 ? delta : Mathf.CeilToInt((float)delta / div), initiator);
            return mana - old;
        }

        /// <summary>
        /// Unlike AddManaForRunes, this passes div on so the division happens inside
        /// AddManaForRunesWithModifiers. It returns 0 while CanGetManaForCombo is false.
        /// </summary>
        public int AddManaForDestroyedRunes(int runes, int div)
        {
            int old = mana;
            if (canGetManaForCombo)
            {
                AddManaForRunesWithModifiers(runes * SingletonBehaviour<PlayerSettings>.Instance.ManaPerRune,
                    Actions.ManaEventInitiator.DestroyRunes, div);
            }

            return mana - old;
        }

        /// <summary>
        /// Conversions take exactly the destroyed-runes path, so their mana events carry the
        /// DestroyRunes initiator.
        /// </summary>
        public int AddManaForConversion(int runes, int div)
        {
            return AddManaForDestroyedRunes(runes, div);
        }

        //Add mana without any modifier
        public void AddManaWithoutModifiers(int mana, Actions.ManaEventInitiator initiator)
        {
            if (mana == 0)
            {
                return;
            }
            int old = this.mana;
            this.mana = Mathf.Clamp(this.mana + mana, 0, ManaMax);
            mana = this.mana - old;
            if (mana == 0)
            {
                return;
            }

            if (mana > 0)
            {
                Actions.Send(Actions.ManaEvent.Getting, initiator, this, mana);
            }
            else
            {
                Actions.Send(Actions.ManaEvent.Deprive, initiator, this, mana);
            }
        }

        #endregion



        #region Методы получения опыта

        /// <summary>
        /// Experience builds up here during the battle and is only turned into progress in
        /// ApplyExperience.
        /// </summary>
        public void AddExp(float exp)
        {
            this.exp += exp;
        }


        /// <summary>
        /// Floors the accumulated experience times multiplier (for example 12.7 times 1.5 gives
        /// 19.05, so 19). It adds that amount to progress after the owner's experience modifiers,
        /// but returns the unmodified 19. An analytics event is sent only when CurrentLevel rose.
        /// </summary>
        public int ApplyExperience(float multiplier)
        {
            int res = Mathf.FloorToInt(exp * multiplier);
            int preLvl = info.CurrentLevel;
            info.Expirience += Modifier.Modify(res, Owner.ModifierExperience, Owner.ModifierExperiencePersent);
            if (preLvl < info.CurrentLevel)
                GameAnalyticsTracker.ObtainedHeroLevel(info.Settings.Id, info.CurrentLevel, GameAnalyticsTracker.ObtainType.Earned);
            return res;
        }

        #endregion
        // Активация способности (метод возвращает успешно ли прошла активация)
        public bool ActivateActiveAbility(params object[] args)
        {
            if (abilityActive == null)
                return false;

            if (!abilityActive.CanActivate)
                return false;

            abilityActive.Apply(args.Length > 0 ? args[0] as Hero : null);
            return true;
        }

        /// <summary>
        /// Deducts mana only when the balance covers the cost, so mana cannot go below zero here.
        /// It ignores modifiers and reports the spend as a negative amount.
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
        /// Queues base damage equal to the current Attack (0 while CanAttack is false) from the
        /// owner's side against the enemy's side, with this hero as the only source.
        /// </summary>
        public void DealDamage()
        {
            SingletonBehaviour<HealthManager>.Instance.Add(new HealthManager.DamageInfo(HealthManager.DamageType.BaseDamage,
                Attack, SingletonBehaviour<Session>.Instance.GetPlayerType(owner),
                SingletonBehaviour<Session>.Instance.GetPlayerType(SingletonBehaviour<Session>.Instance.GetEnemyOf(owner)), true, new List<Hero> { this }));
        }

        #region Обработка модификаторов

        public void ResetTurnInfo()
        {
            abilityActivations = 0;
        }

        #endregion

        #region Модификация характеристик с помощью модификаторов
        /// <summary>
        /// limit is a percentage. A reduced delta is raised to at least limit% of oldDelta, and an
        /// increased delta is capped at (100 + limit)% of oldDelta. Example: oldDelta 10, limit 50:
        /// a delta of 3 becomes 5, and a delta of 18 becomes 15.
        /// </summary>
        private int FitToLimit(int delta, int oldDelta, int limit)
        {
            if (delta < oldDelta)
            {
                if (delta < limit * 0.01f * oldDelta)
                {
                    var res = Mathf.RoundToInt(limit * 0.01f * oldDelta);
                    Debug.Log("Mana reduced too much from " + oldDelta + " to " + delta + " and was limited: " +
                              oldDelta + "*" + limit * 0.01f + "= " + res);
                    return res;
                }
            }
            else if (delta > (1f + limit * 0.01f) * oldDelta)
            {
                var res = Mathf.RoundToInt((1f + limit * 0.01f) * oldDelta);
                Debug.Log("Mana increased too much from " + oldDelta + " to " + delta + " and was limited: " +
                          oldDelta + "*" + (1f + limit * 0.01f) + "= " + res);
                return res;
            }
            return delta;
        }

        /// <summary>
        /// Rune mana goes through two modifier layers: the rune modifiers here, then the getting
        /// modifiers and the CanGetMana check in SetMana. Example: 7 runes' worth of mana with div
        /// 2 gives oldDelta CeilToInt(3.5) = 4 before the rune modifiers.
        /// </summary>
        public void AddManaForRunesWithModifiers(int delta, Actions.ManaEventInitiator initiator, int div = 1)
        {
            if (delta == 0)
                return;

            var oldDelta = div < 2 ? delta : Mathf.CeilToInt((float)delta / div);
            delta = Modifier.Modify(oldDelta, modifierManaGettingForRunes, modifierManaGettingForRunesPersent);
            // The sign of the flat rune modifier decides whether the negative or the positive
            // limit from BattleCoeffs applies to this gain.
            bool isNegative = modifierManaGettingForRunes < 0;
            delta = FitToLimit(delta, oldDelta,
                isNegative
                    ? SingletonBehaviour<BattleCoeffs>.Instance.ManaNegativeLimit
                    : SingletonBehaviour<BattleCoeffs>.Instance.ManaPositiveLimit);

            // A result below 1 is dropped, so rune modifiers can shrink a rune gain to nothing but
            // never turn it into a mana loss.
            if (delta < 1)
                return;

            SetMana(mana + delta, initiator);
        }

        #endregion

        #region Секция для сквадов

        public void AddSquadEffect(Effect newEffect)
        {
            squadEffects.Add(newEffect);
        }

        #endregion

        #region Add/Remove/Cancel effect methods

        /// <summary>
        /// Null is ignored. The effect is stored before the add event fires, so handlers already
        /// see it in AllCancelable.
        /// </summary>
        public void AddNegative(ICancellable negative)
        {
            if (negative != null)
            {
                negativeAbilities.Add(negative);
                OnNegativeEffectAdd(negative);
            }
        }

        /// <summary>
        /// Removes only the first matching entry, and raises the event only when something was
        /// actually removed.
        /// </summary>
        public void RemoveNegative(ICancellable negative)
        {
            if (negative != null && negativeAbilities.Contains(negative))
            {
                negativeAbilities.Remove(negative);
                OnNegativeEffectRemove(negative);
            }
        }

        /// <summary>
        /// Goes backwards because an effect's Cancel can remove itself from this list;
        /// BleedingInjuryMechanics does this through RemoveNegative on its target. Null entries are
        /// removed here, but non-null entries stay unless their Cancel removes them.
        /// </summary>
        public void CancelNegatives()
        {
            for (int i = negativeAbilities.Count - 1; i > -1; i--)
            {
                ICancellable item = negativeAbilities[i];
                if (item != null)
                {
                    item.Cancel();
                    OnNegativeEffectCancel(item);
                }
                else
                {
                    negativeAbilities.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Works the same way as AddNegative, on the positive list.
        /// </summary>
        public void AddPositive(ICancellable positive)
        {
            if (positive != null)
            {
                positiveAbilities.Add(positive);
                OnPositiveEffectAdd(positive);
            }
        }

        public void RemovePositive(ICancellable positive)
        {
            if (positive != null && positiveAbilities.Contains(positive))
            {
                positiveAbilities.Remove(positive);
                OnPositiveEffectRemove(positive);
            }
        }

        /// <summary>
        /// Works the same way as CancelNegatives: iterates backwards, cancels and reports non-null
        /// entries, and removes null ones.
        /// </summary>
        public void CancelPositives()
        {
            for (int i = positiveAbilities.Count - 1; i > -1; i--)
            {
                ICancellable item = positiveAbilities[i];
                if (item != null)
                {
                    item.Cancel();
                    OnPositiveEffectCancel(item);
                }
                else
                {
                    positiveAbilities.RemoveAt(i);
                }
            }
        }

        #endregion

        /// <summary>
        /// The server state wins. Every difference is logged as client versus server and then
        /// overwritten, and the return value says whether anything differed. A null state is only
        /// logged and returns false.
        /// </summary>
        internal bool Synchronize(Protocol.PvP.GameState.HeroState heroState, string logPrefix, StringBuilder log)
        {
            bool hasDifferences = false;
            string prefix = logPrefix ?? string.Empty;
            prefix += Info.Settings.ItemName + "(" + Info.Settings.Id + ")";
            if (heroState == null)
            {
                if (log != null)
                {
                    log.Append(prefix);
                    log.Append(".Synchronize(null)\n");
                }
                return hasDifferences;
            }
            if (heroState.Mana != mana)
            {
                hasDifferences = true;
                if (log != null)
                {
                    log.Append(prefix);
                    log.Append(".mana are different: ");
                    log.Append("client = ");
                    log.Append(mana);
                    log.Append("; server = ");
                    log.Append(heroState.Mana);
                    log.Append('\n');
                }
                mana = heroState.Mana;
            }
            // The Synchronize call comes before the || so it always runs. Writing hasDifferences
            // first would skip syncing every later modifier once one difference had been found.
            hasDifferences = modifierAbilityDamage.Synchronize(heroState.AbilityDamage, prefix + ".modifierAbilityDamage", log) || hasDifferences;
            hasDifferences = modifierAbilityDamagePersent.Synchronize(heroState.AbilityDamagePersent, prefix + ".modifierAbilityDamagePersent", log) || hasDifferences;
            hasDifferences = modifierDamage.Synchronize(heroState.Damage, prefix + ".modifierDamage", log) || hasDifferences;
            hasDifferences = modifierDamagePersent.Synchronize(heroState.DamagePersent, prefix + ".modifierDamagePersent", log) || hasDifferences;
            hasDifferences = modifierManaDeprive.Synchronize(heroState.ManaDeprive, prefix + ".modifierManaDeprive", log) || hasDifferences;
            hasDifferences = modifierManaDeprivePersent.Synchronize(heroState.ManaDeprivePersent, prefix + ".modifierManaDeprivePersent", log) || hasDifferences;
            hasDifferences = modifierManaGetting.Synchronize(heroState.ManaGetting, prefix + ".modifierManaGetting", log) || hasDifferences;
            hasDifferences = modifierManaGettingPersent.Synchronize(heroState.ManaGettingPersent, prefix + ".modifierManaGettingPersent", log) || hasDifferences;
            hasDifferences = modifierManaGettingForRunes.Synchronize(heroState.ManaGettingForRunes, prefix + ".modifierManaGettingForRunes", log) || hasDifferences;
            hasDifferences = modifierManaGettingForRunesPersent.Synchronize(heroState.ManaGettingForRunesPersent, prefix + ".modifierManaGettingForRunesPersent", log) || hasDifferences;
            hasDifferences = modifierHealth.Synchronize(heroState.Health, prefix + ".modifierHealth", log) || hasDifferences;
            hasDifferences = modifierHealthPersent.Synchronize(heroState.HealthPersent, prefix + ".modifierHealthPersent", log) || hasDifferences;
            hasDifferences = modifierPeriodicDamage.Synchronize(heroState.PeriodicDamage, prefix + ".modifierPeriodicDamage", log) || hasDifferences;
            hasDifferences = modifierPeriodicDamagePersent.Synchronize(heroState.PeriodicDamagePersent, prefix + ".modifierPeriodicDamagePersent", log) || hasDifferences;
            return hasDifferences;
        }

        public override string ToString()
        {
            return "Герой #" + (info == null || info.Settings == null
                ? "unknown"
                : info.Settings.Id.ToString()) + " игрока " + (Owner == null ? "null" : Owner.GetType().ToString());
        }
    }

    /// <summary>
    /// Base for every ability mechanic. It holds the settings, the effects built in Init, and the
    /// owner and squads. The explicit AbilityEvents.ISubscriber implementation forwards each event
    /// to the protected virtual OnEvent, which subclasses override.
    /// </summary>
    public abstract class AbilityMechanics : AbilityEvents.ISubscriber
    {
        #region Events

        /// <summary>
        /// Static, so it is raised for every mechanic of every hero. The bool says whether any
        /// effect reported that it applied.
        /// </summary>
        public static event System.Action<AbilityMechanics, bool> OnApplyEffects = (a, b) => { };

        #endregion
        #region Настоящие значения полей

        // Настройки
        private Mechanics info;
        // Сами эффекты
        private Effect[] effects;
        // Способность, к которой относится эта обёртка
        private Ability ability;
        // Владелец
        private Hero owner;
        // Сквад владельца
        private Hero[] mySquad;
        // Сквад противника
        private Hero[] enemySquad;

        /// <summary>
        /// Set through SetItem and copied into each effect during Init, so SetItem has to be called
        /// before Init for the effects to carry the item.
        /// </summary>
        protected Local.ItemProgress item;
        #endregion

        #region Конструкторы

        public AbilityMechanics(Mechanics info)
        {
            this.info = info;
        }

        #endregion

        #region Свойства

        public Ability Ability
        {
            get
            {
                return ability;
            }
        }

        public virtual bool IsParametrized { get { return false; } }
        public virtual bool OnCoolDown { get { return false; } }
        public virtual bool OnBlock { get { return false; } }
        public virtual int BlockTurns { get { return 0; } }

        public virtual Local.Formula ManaCost { get { return null; } }

        public Effect[] Effects { get { return effects; } }

        /// <summary>
        /// These setters write into the shared settings object, so any other holder of the same
        /// settings sees the new animation or sounds.
        /// </summary>
        public string Animation { get { return info.Animaton; } set { this.info.Animaton = value;} }

        public string[] Sounds { get { return info.Sounds; } set { this.info.Sounds = value; } }
        public int DamageSoundType { get { return info.DamageSoundType; } }
        #endregion


        public void SetItem(Local.ItemProgress item)
        {
            this.item = item;
        }

        #region Инициализация

        // Инициализатор для способности
        public virtual void Init(Ability ability, Hero owner, Hero[] mySquad, Hero[] enemySquad)
        {
            this.ability = ability;
            this.owner = owner;
            this.mySquad = mySquad;
            this.enemySquad = enemySquad;
            if (ability != null && ability.Effects != null)
            {
                effects = EffectFactory.GetEffects(ability.Effects, owner, owner.Owner, this);
                int i = 0;
                int count = effects.Length;
                while (i < count)
                {
                    effects[i].SetItem(item);
                    i++;
                }
            }
            else
            {
                Debug.LogWarning("Effects for ability (id = " + (ability != null ? ability.Id.ToString() : "null") + ") is not defined!");
                effects = new Effect[0];
            }
        }

        #endregion

        #region Методы доступа к данным владельца

        // Владелец умения
        protected Hero Owner { get { return owner; } }
        // Сквад владельца
        protected Hero[] MySquad { get { return mySquad; } }
        // Сквад противника
        protected Hero[] EnemySquad { get { return enemySquad; } }

        #endregion
        #region AbilityEvents.ISubscriber реализация

        /// <summary>
        /// Applies every effect, even after one has succeeded, and raises OnApplyEffects exactly
        /// once afterwards. Init must have run first so that effects and Ability are set.
        /// </summary>
        protected void ApplyForEachEffect(AbilityMechanicsArgs args)
        {
            bool isActive = this.Ability.IsActiveAbility;
            bool anyApplied = false;
            foreach (var item in effects)
            {
                if (item.Apply(args, isActive))
                {
                    anyApplied = true;
                }
            }
            OnApplyEffects(this, anyApplied);
        }

        protected virtual void OnEvent(Event @event)
        {
        }


        void AbilityEvents.ISubscriber.OnEvent(Event @event)
        {
            OnEvent(@event);
        }

        #endregion
    }

    #region Активные - действуют постоянно в течение нескольких ходов
    /// <summary>
    /// A mechanic that stays active for a number of turns after activation. While Turns is above
    /// zero it passes its configured event to ReactOnEvent, and it cancels its effects when the
    /// countdown reaches zero.
    /// </summary>
    public abstract class ActiveContinuousMechanics : OnActivateInstantAbilityMechanics
    {
        #region Настройки

        private readonly Settings.ActiveContinuousMechanics info;

        #endregion

        #region Настоящие значения полей

        /// <summary>
        /// Remaining active turns. Any value above zero means the mechanic is active, and zero
        /// means idle or expired.
        /// </summary>
        protected int turns;
        //для учета в общем ходе
        public int LastValue;
        public float LastValueFloat;
        protected bool wasDamage;
        /// <summary>
        /// Updated only when the mechanic is activated again while still active. MultCount counts
        /// these reactivations and MultTurn records half of the remaining turns.
        /// </summary>
        public int MultCount;
        public int MultTurn;

        #endregion

        #region Конструкторы

        protected ActiveContinuousMechanics(Settings.ActiveContinuousMechanics info) : base(info)
        {
            this.info = info;
        }

        #endregion

        #region Свойства

        // То, что осталось действовать
        public int Turns { get { return turns; } set { this.turns = value; } }

        /// <summary>
        /// The formula is built again on every read from the settings, hero progress, owner and
        /// item. It is null until Init has set an owner.
        /// </summary>
        public override Local.Formula ManaCost
        {
            get
            {
                if (info == null || Owner == null)
                {
                    return null;
                }
                return FormulaManager.GetFormula(info.ManaCost, Owner.Info, Owner, Owner.Owner, null, item);
            }
        }
        #endregion

        #region Доступ и общение для способности
        /// <summary>
        /// When false, activating again while active keeps the current countdown instead of
        /// resetting it to Duration.
        /// </summary>
        protected bool IsUpdatedWhenMultiple = true;
        /// <summary>
        /// The configured event is checked first. If it is ACTIVATE_ABILITY while active, the event
        /// goes to ReactOnEvent and no reactivation happens. The SWITCH_TURN countdown is checked
        /// separately. Example: Duration 3 gives Turns 3, 2, 1, 0 over three turn switches, and the
        /// effects are cancelled on the third.
        /// </summary>
        protected override void OnEvent(Event @event)
        {
            if (@event.EventType == info.Event && turns > 0)
            {
                ReactOnEvent(@event);
            }
            else if (@event.EventType == Settings.AbilityMechanics.EventType.ACTIVATE_ABILITY && CanActivateThis(@event))
            {
                if (turns > 0)
                {
                    DeactivateMechanics();
                }
                Owner.DealDamage();
                ActivateMechanics();
            }
            if (@event.EventType == Settings.AbilityMechanics.EventType.SWITCH_TURN && turns > 0)
            {
                Turns--;

                if (Turns == 0)
                {
                    // At expiry the session is asked to pause before switching turns, and then the
                    // effects are cancelled.
                    SingletonBehaviour<Session>.Instance.NeedPauseBeforeSwitchTurn = true;
                    DeactivateMechanics();
                    //для учета в общем ходе
                    LastValue = 0;
                    LastValueFloat = -1.0f;
                }
            }
        }

        /// <summary>
        /// Example: reactivating with 5 turns left sets MultTurn to 2 and increments MultCount. A
        /// fresh activation clears wasDamage instead. Effects are cancelled before the base
        /// activation so they do not stack, and Turns is reset only when the mechanic is fresh or
        /// IsUpdatedWhenMultiple is true.
        /// </summary>
        protected override void ActivateMechanics()
        {
            if (turns > 0)
            {
                MultTurn = turns / 2;
                MultCount++;
            }
            else
            {
                wasDamage = false;
            }
            DeactivateMechanics();
            base.ActivateMechanics();
            
            if (IsUpdatedWhenMultiple || turns == 0)
            {
                Turns = info.Duration;
            }
        }

        protected abstract void ReactOnEvent(Event @event);

        /// <summary>
        /// Cancels every effect but leaves Turns as it is. Subclasses that override this call the
        /// base first.
        /// </summary>
        protected virtual void DeactivateMechanics()
        {
            foreach (Effect effect in Effects)
            {
                effect.Cancel();
            }
        }

        #endregion
    }

    /// <summary>
    /// Applies its effects once when activated, passing the IsNegative setting. It ignores its
    /// configured event, so the effects stay in force until expiry cancels them.
    /// </summary>
    public class ActiveContinuousEffectMechanics : ActiveContinuousMechanics
    {
        #region Настройки
        private readonly Settings.ActiveContinuousEffectMechanics info;
        #endregion
        #region Конструкторы

        public ActiveContinuousEffectMechanics(Settings.ActiveContinuousEffectMechanics info) : base(info)
        {
            this.info = info;
        }

        #endregion

        #region Доступ и общение для способности

        protected override void ReactOnEvent(Event @event) { }

        protected override void ActivateMechanics()
        {
            base.ActivateMechanics();
            ApplyForEachEffect(new OnActivateAbilityArgs(info.IsNegative, this));
            if (!wasDamage)
            {
                wasDamage = true;
            }
        }
        #endregion
    }

    /// <summary>
    /// Assumes the configured event is a CombinationCollectedEvent; the cast throws for any other
    /// type. It applies effects only for combinations that pass the owner and handmade filters and
    /// that have exactly one non-null mana receiver, passing along that hero and the mana from the
    /// combination.
    /// </summary>
    public class ActiveContinuousOncePerMemberCombinationMechanics : ActiveContinuousMechanics 
    {
        private Settings.ActiveContinuousOncePerMemberCombinationMechanics info;

        public ActiveContinuousOncePerMemberCombinationMechanics(Settings.ActiveContinuousOncePerMemberCombinationMechanics info) : base(info)
        {
            this.info = info;
        }

        protected override void ReactOnEvent(Event @event)
        {
            CombinationCollectedEvent combo = (CombinationCollectedEvent)@event;
            if (info.OnlyOwnerCombo && combo.Player != Owner.Owner)
            {
                return;
            }
            if (info.Handmade && !combo.CollectedManually)
            {
                return;
            }

            if (combo.ManaReceiver.Count != 1)
                return;
            Hero target = combo.ManaReceiver[0];
            if (target == null)
                return;
            
            ApplyForEachEffect(new ActiveContinuousOncePerMemberCombinationArgs(target, combo.ManaForThisCombination));
        }
    }

    /// <summary>
    /// Reacts only to damage caused by a combination whose color matches the configured color, or
    /// to any combination's damage when the configured color is All. The damage and both squads are
    /// passed on to the effects.
    /// </summary>
    public class ActiveContinuousOnCombinationDamageMechanics : ActiveContinuousMechanics
    {
        private Settings.ActiveContinuousOnCombinationDamageMechanics info;

        public ActiveContinuousOnCombinationDamageMechanics(Settings.ActiveContinuousOnCombinationDamageMechanics info) : base(info)
        {
            this.info = info;
        }

        protected override void ReactOnEvent(Event @event)
        {
            var attack = (DamageDealtEvent)@event;
            if(attack.Cause != Settings.OnDamageMechanics.DamageCause.COMBINATION)
            {
                return;
            }
            if (info.Color == Match3.Common.HeroClass.All || info.Color == attack.Color)
            {
                ApplyForEachEffect(new OnDamageArgs(attack.Damage, attack.AggressorSquad, attack.VictimSquad));
            }
        }
    }

    /// <summary>
    /// OnMyTurn is compared with whether the turn starting belongs to the owner. With OnMyTurn
    /// false, the effects fire at the start of the opponent's turns. ApplyEffectsOnActivation also
    /// fires them once right away.
    /// </summary>
    public class ActiveContinuousOnTurnStartMechanics : ActiveContinuousMechanics
    {
        private Settings.ActiveContinuousOnTurnStartMechanics info;

        public ActiveContinuousOnTurnStartMechanics(Settings.ActiveContinuousOnTurnStartMechanics info) : base(info)
        {
            this.info = info;
        }

        protected override void ActivateMechanics()
        {
            base.ActivateMechanics();
            if (info.ApplyEffectsOnActivation)
            {
                ApplyForEachEffect(new StartTurnArgs(Owner.Owner));
            }
        }

        protected override void ReactOnEvent(Event @event)
        {
            var startTurn = (StartTurnEvent)@event;
            if ((startTurn.ActivePlayer == Owner.Owner) == info.OnMyTurn)
            {
                ApplyForEachEffect(new StartTurnArgs(Owner.Owner));
            }
        }
    }

    /// <summary>
    /// Damage over time that registers itself as a negative effect on the enemy player. Duration
    /// does not reset on reactivation, because IsUpdatedWhenMultiple is false from construction and
    /// is set false again before every activation.
    /// </summary>
    public class BleedingInjuryMechanics : ActiveContinuousMechanics, ICancellable
    {
        private Settings.BleedingInjuryMechanics info;
        private Player enemy;

        public BleedingInjuryMechanics(Settings.BleedingInjuryMechanics info) : base(info)
        {
            this.info = info;
            this.IsUpdatedWhenMultiple = false;
        }

        /// <summary>
        /// The first qualifying turn start applies default arguments. Each later one passes
        /// LastValue, which holds the enemy's LastDamageWithoutDefence as recorded at the previous
        /// tick.
        /// </summary>
        protected override void ReactOnEvent(Event @event)
        {
            var e = (StartTurnEvent)@event;
            if (info.OnMyTurn == (e.ActivePlayer == Owner.Owner))
            {
                if (wasDamage)
                {
                    ApplyForEachEffect(new BleedingInjuryArgs(false, this.LastValue));
                }
                else
                {
                    ApplyForEachEffect(new BleedingInjuryArgs());
                    wasDamage = true;
                }
                this.LastValue = enemy.LastDamageWithoutDefence;
            }
        }

        protected override void ActivateMechanics()
        {
            this.IsUpdatedWhenMultiple = false;
            base.ActivateMechanics();
            // The enemy is looked up at activation and kept. ReactOnEvent reads damage from it,
            // and DeactivateMechanics unregisters from it.
            enemy = SingletonBehaviour<Session>.Instance.GetEnemyOf(Owner.Owner);
            enemy.AddNegative(this);
        }

        /// <summary>
        /// Zeroing Turns stops any more reactions and turn countdowns, so the effects are not
        /// cancelled a second time at expiry.
        /// </summary>
        public void Cancel()
        {
            DeactivateMechanics();
            Turns = 0;
        }

        /// <summary>
        /// The effects are cancelled first, and then this mechanic is removed from the enemy's
        /// negative list.
        /// </summary>
        protected override void DeactivateMechanics()
        {
            base.DeactivateMechanics();
            if (enemy != null)
            {
                enemy.RemoveNegative(this);
            }
        }

        EffectType ICancellable.GetEffectType()
        {
            return EffectType.Bleeding;
        }

        int ICancellable.GetTurnsCount()
        {
            return this.Turns;
        }
    }

    /// <summary>
    /// Applies its effects only at activation and ignores its configured event. The base countdown
    /// cancels the effects when Turns reaches zero.
    /// </summary>
    public class BattleCryMechanics : ActiveContinuousMechanics
    {
        private Settings.BattleCryMechanics info;

        public BattleCryMechanics(Settings.BattleCryMechanics info) : base(info)
        {
            this.info = info;
        }


        protected override void ActivateMechanics()
        {
            base.ActivateMechanics();
            ApplyForEachEffect(new BattleCryArgs());
        }

        protected override void ReactOnEvent(Event @event)
        {
        }
    }
    #endregion
}
