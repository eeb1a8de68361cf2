/*
 * Declares mechanics that react to runes: destroyed runes, runes counted on the field, bonus runes
 * created, and combinations or mana collected. They derive directly from AbilityMechanics without
 * a ManaCost override, so all of them are passive. Each one only exposes configured values through
 * read-only properties. CountRunesOnFieldMechanics carries a whole condition in one record:
 * amount, colour, rune type, comparison, event and side.
 */
using System;
using Match3.Mechanics.Common;

namespace Base
{
    [ClassByType("CHARGE_ON_RUNE_DESTROYED")]
    [Serializable]
    public class ChargeOnRunesDestroyedMechanics : AbilityMechanics
    {
        private HeroClass color;
        /// <summary>
        /// runeAmountPerOnePoint and effectLevel both stay 0 unless configured.
        /// </summary>
        private int runeAmountPerOnePoint;
        private int effectLevel;

        public HeroClass Color
        {
            get { return color; }
        }

        public int RuneAmountPerOnePoint
        {
            get { return runeAmountPerOnePoint; }
        }

        public int EffectLevel
        {
            get { return effectLevel; }
        }
    }

    [ClassByType("COUNT_RUNES")]
    [Serializable]
    public class CountRunesOnFieldMechanics : AbilityMechanics
    {
        private int amount;
        private HeroClass runeColor;
        private RuneType runeType;
        /// <summary>
        /// An unconfigured counter reads as: amount (0) or more runes, using GREATER_OR_EQUAL,
        /// checked on ACTIVATE_ABILITY, for MY_PLAYER.
        /// </summary>
        private CompareType compareType = CompareType.GREATER_OR_EQUAL;
        private EventType eventType = EventType.ACTIVATE_ABILITY;
        private Collector activePlayer = Collector.MY_PLAYER;

        public int Amount
        {
            get { return amount; }
        }
        public HeroClass RuneColor
        {
            get { return runeColor; }
        }
        public RuneType Rune
        {
            get { return runeType; }
        }

        public CompareType Compare
        {
            get { return compareType; }
        }

        /// <summary>
        /// Non-virtual and unrelated to ActiveContinuousMechanics.Event, because this class derives
        /// directly from AbilityMechanics.
        /// </summary>
        public EventType Event
        {
            get { return eventType; }
        }

        public Collector ActivePlayer
        {
            get { return activePlayer; }
        }
    }

    [ClassByType("ON_BONUS_RUNE_CREATED")]
    [Serializable]
    public class OnBonusRuneCreatedMechanics : AbilityMechanics
    {
        /// <summary>
        /// Null until configured, so callers iterating Types must handle a null array.
        /// </summary>
        private RuneType[] types;

        public RuneType[] Types
        {
            get { return types; }
        }
    }

    [ClassByType("ON_COMBINATION_COLLECTED")]
    [Serializable]
    public class OnCombinationCollectedMechanics : AbilityMechanics
    {
        private HeroClass color;
        /// <summary>
        /// Left at its default, collector is ANY, the first Collector member.
        /// </summary>
        private Collector collector;

        public HeroClass Color
        {
            get { return color; }
        }

        public Collector ComboCollector
        {
            get { return collector; }
        }
    }

    [ClassByType("ON_MANA_FOR_COMBINATION_COLLECTED")]
    [Serializable]
    public class OnManaForCombinationCollected : AbilityMechanics
    {
        /// <summary>
        /// mana defaults to 0, and color and collector behave as they do in
        /// OnCombinationCollectedMechanics.
        /// </summary>
        private int mana;
        private HeroClass color;
        private Collector collector;

        public int Mana
        {
            get { return mana; }
        }
        public HeroClass Color
        {
            get { return color; }
        }

        public Collector ComboCollector
        {
            get { return collector; }
        }
    }

    [ClassByType("ON_RUNE_DESTROYED")]
    [Serializable]
    public class OnRuneDestroyedMechanics : AbilityMechanics
    {
        private HeroClass color;

        public HeroClass Color
        {
            get { return color; }
        }
    }
}
