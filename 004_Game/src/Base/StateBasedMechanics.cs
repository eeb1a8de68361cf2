/*
 * Declares mechanics keyed to hero state: a health threshold with a comparison, a mana-change hook
 * with no settings, and a mana percentage given as a formula.
 */
using System;

namespace Base
{
    [ClassByType("ON_HP_LEVEL")]
    [Serializable]
    public class OnHpLevelMechanics : AbilityMechanics
    {
        /// <summary>
        /// hpPercent is a double that starts at 0 and is paired with GREATER_OR_EQUAL by default.
        /// </summary>
        private double hpPercent;
        private CompareType hpLevelType = CompareType.GREATER_OR_EQUAL;

        public double HealthPercent
        {
            get { return hpPercent; }
        }

        public CompareType HealthLevelType
        {
            get { return hpLevelType; }
        }
    }

    [ClassByType("ON_MANA_CHANGE")]
    [Serializable]
    public class OnManaChangeMechanics : AbilityMechanics
    {
    }

    [ClassByType("ON_MANA_PERCENT")]
    [Serializable]
    public class OnManaPercentMechanics : AbilityMechanics
    {
        private FormulaSettings manaPercent;

        public FormulaSettings ManaPercent
        {
            get { return manaPercent; }
        }
    }
}
