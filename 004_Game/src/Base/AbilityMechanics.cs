/*
 * Declares the serializable configuration records for hero ability mechanics: an abstract base
 * that holds the effects, animation and sound along with the shared enums, plus one subclass per
 * trigger kind, each tagged with the matching Type name string. Whether an ability is active is
 * derived, not stored. The base ManaCost returns null, so only classes under
 * OnActivateInstantAbilityMechanics, which return their manaCost field, can report IsActive. The
 * continuous variants add a duration and an event. Most of them pin Event to a fixed value, and
 * the rest fall back to the configured eventType field.
 */
using System;
using Match3;
using Match3.Mechanics.Common;
using Match3.Scripting;
using Rule = Match3.Domain;
using Match3.Domain;

namespace Base
{
    [Serializable]
    public abstract class AbilityMechanics : Info<AbilityMechanics>
    {
        /// <summary>
        /// Each member name matches a string passed to ClassByType on one subclass in these files,
        /// for example STUN on StunMechanics, so keep both spellings in step when renaming.
        /// </summary>
        public enum Type
        {
            ON_ACTIVATE_INSTANT_ABILITY,
            ACTIVE_CONTINUOUS_EFFECT,
            ACTIVE_CONTINUOUS_ONCE_PER_COMBINATION_EFFECT,
            ACTIVE_CONTINUOUS_ON_START,
            BLEEDING_INJURY,
            ACTIVE_CONTINUOUS_ON_COMBINATION_DAMAGE,
            STUN,
            BATTLE_CRY,
            ON_ACTIVE_ABILITY_USED,
            ON_DAMAGE,
            ON_COMBINATION_COLLECTED,
            ON_MANA_FOR_COMBINATION_COLLECTED,
            ON_RUNE_DESTROYED,
            CHARGE_ON_RUNE_DESTROYED,
            COUNT_RUNES,
            ON_BONUS_RUNE_CREATED,
            ON_BATTLE_START,
            ON_START_TURN,
            ON_PASSIVE_TURN,
            ON_FINISH_TURN,
            ON_HP_LEVEL,
            ON_MANA_PERCENT,
            ON_ITEM_EQUIPPED,
            ON_MANA_CHANGE
        }

        /// <summary>
        /// Used by CountRunesOnFieldMechanics and OnHpLevelMechanics, which both default to
        /// GREATER_OR_EQUAL. It is separate from the private Operator enum used by
        /// Comparison&lt;Type&gt;.
        /// </summary>
        public enum CompareType
        {
            LESS,
            LESS_OR_EQUAL,
            GREATER,
            GREATER_OR_EQUAL,
            EQUAL,
            NOT_EQUAL
        }

        public enum EventType
        {
            NONE,
            DEAL_DAMAGE,
            START_TURN,
            FINISH_TURN,
            RUNES_DESTROYED,
            EXPLODE_RUNES_GROUP,
            RUNE_CREATED,
            ACTIVATE_ABILITY,
            COMBINATION_COLLECTED,
            BATTLE_START,
            ITEM_EQUIPPED,
            MANA_CHANGED,
            SWITCH_TURN
        }

        /// <summary>
        /// CountRunesOnFieldMechanics defaults to MY_PLAYER, while the combination and mana
        /// collectors leave their field at the first member, ANY.
        /// </summary>
        public enum Collector
        {
            ANY,
            MY_PLAYER,
            ENEMY_PLAYER,
        }

        public enum RuneType
        {
            SIMPLE,
            HORIZONTAL,
            VERTICAL,
            EXPLOSION,
            CLEANUP,
            OVERFLOW,
            WILD,
            JOKER
        }

        /// <summary>
        /// Null until configured, like every other array field in these records.
        /// </summary>
        private Effect[] effects;
        /// <summary>
        /// Defaults to ACTIVE_CONTINUOUS_EFFECT for every subclass, and MechanicsType returns this
        /// field as it is. It does not return the subclass's ClassByType string, so the two only
        /// agree if both are configured to match.
        /// </summary>
        private Type type = Type.ACTIVE_CONTINUOUS_EFFECT;

        /// <summary>
        /// Both start non-null as empty strings, and only these two members have setters.
        /// </summary>
        private string animation = String.Empty;
        private string sound = String.Empty;

        protected AbilityMechanics()
        {}

        public Type MechanicsType
        {
            get { return type; }
        }

        public Effect[] Effects
        {
            get { return effects; }
        }

        /// <summary>
        /// True only when ManaCost is non-null. Because the base getter returns null, every
        /// mechanics class here outside OnActivateInstantAbilityMechanics and its subclasses is
        /// passive. An instant or continuous one is active only once its manaCost field is set.
        /// </summary>
        public bool IsActive
        {
            get { return ManaCost != null; }
        }

        /// <summary>
        /// Virtual hook for IsActive; OnActivateInstantAbilityMechanics holds the only override in
        /// these files.
        /// </summary>
        public virtual FormulaSettings ManaCost
        {
            get { return null; }
        }
        public string Animaton { get { return animation; } set { animation = value; } }
        public string Sound { get { return sound; } set { sound = value; } }
    }

    /// <summary>
    /// Keeps the base virtual Event, so the configured eventType field decides its event, unlike
    /// the on-start, on-damage and per-combination variants.
    /// </summary>
    [ClassByType("ACTIVE_CONTINUOUS_EFFECT")]
    [Serializable]
    public class ActiveContinuousEffectMechanics : ActiveContinuousMechanics
    {
        private bool isNegative;

        public bool IsNegative
        {
            get { return isNegative; }
        }
    }

    /// <summary>
    /// Shared base of the continuous mechanics. It inherits manaCost and cooldown, so a continuous
    /// ability is also active when a mana cost is set, and it adds a duration and an event kind.
    /// </summary>
    [Serializable]
    public abstract class ActiveContinuousMechanics : OnActivateInstantAbilityMechanics
    {
        private int duration;
        private EventType eventType;

        protected ActiveContinuousMechanics()
        { }

        public int Duration
        {
            get { return duration; }
        }

        /// <summary>
        /// Virtual so subclasses can pin the event. The on-combination-damage, on-start and
        /// per-combination variants return DEAL_DAMAGE, START_TURN and COMBINATION_COLLECTED and
        /// ignore eventType. BattleCry, BleedingInjury, Stun and the plain effect return the field,
        /// which is NONE (0) unless set.
        /// </summary>
        public virtual EventType Event
        {
            get { return eventType; }
        }
    }

    [ClassByType("ACTIVE_CONTINUOUS_ON_COMBINATION_DAMAGE")]
    [Serializable]
    public class ActiveContinuousOnCombinationDamageMechanics : ActiveContinuousMechanics
    {
        private HeroClass color;

        public HeroClass Color
        {
            get { return color; }
        }

        public override EventType Event
        {
            get { return EventType.DEAL_DAMAGE; }
        }
    }

    [ClassByType("ACTIVE_CONTINUOUS_ON_START")]
    [Serializable]
    public class ActiveContinuousOnTurnStartMechanics : ActiveContinuousMechanics
    {
        /// <summary>
        /// Both flags default to true, so a false value has to be configured explicitly.
        /// </summary>
        private bool onMyTurn = true;
        private bool applyEffectsOnActivation = true;

        public bool OnMyTurn
        {
            get { return onMyTurn; }
        }

        public bool ApplyEffectsOnActivation
        {
            get { return applyEffectsOnActivation; }
        }

        public override EventType Event
        {
            get { return EventType.START_TURN; }
        }
    }

    [ClassByType("ACTIVE_CONTINUOUS_ONCE_PER_COMBINATION_EFFECT")]
    [Serializable]
    public class ActiveContinuousOncePerMemberCombinationMechanics : ActiveContinuousMechanics
    {
        /// <summary>
        /// handmade defaults to false and onlyOwnerCombo to true.
        /// </summary>
        private bool handmade;
        private bool onlyOwnerCombo = true;

        public bool OnlyOwnerCombo
        {
            get { return onlyOwnerCombo; }
        }

        public bool Handmade
        {
            get { return handmade; }
        }

        public override EventType Event
        {
            get { return EventType.COMBINATION_COLLECTED; }
        }
    }

    [ClassByType("BATTLE_CRY")]
    [Serializable]
    public class BattleCryMechanics : ActiveContinuousMechanics
    {
    }

    [ClassByType("BLEEDING_INJURY")]
    [Serializable]
    public class BleedingInjuryMechanics : ActiveContinuousMechanics
    {
        /// <summary>
        /// Defaults to true, like the flag of the same name on the on-start variant.
        /// </summary>
        private bool onMyTurn = true;

        public bool OnMyTurn
        {
            get { return onMyTurn; }
        }
    }

    [ClassByType("ON_ACTIVATE_INSTANT_ABILITY")]
    [Serializable]
    public class OnActivateInstantAbilityMechanics : AbilityMechanics
    {
        /// <summary>
        /// A null manaCost makes IsActive false even for this instant class; cooldown defaults to
        /// 0.
        /// </summary>
        private FormulaSettings manaCost;
        private int cooldown;

        public override FormulaSettings ManaCost
        {
            get { return manaCost; }
        }

        public int Cooldown
        {
            get { return cooldown; }
        }
    }

    [ClassByType("STUN")]
    [Serializable]
    public class StunMechanics : ActiveContinuousMechanics
    {
    }
}
