/*
 * Singleton with player and PvP tuning values. It holds glory and grade formula records, a rank
 * cap, settings for how lives are capped, priced and timed, PvP win and lose multipliers and
 * rewards, and winstrick bounds, a timer and a damage-multiplier effect. It also sets how much
 * mana runes and non-color combinations give, and the PvP activation and skip costs. Fields
 * without initializers keep 0 or null when the data omits them.
 */
namespace Base
{
    public sealed class PlayerSettings : SingletonBehaviour<PlayerSettings>
    {
        /// <summary>
        /// Like other class-typed fields, these formulas can be given as ids and are set only after
        /// all assets load.
        /// </summary>
        private FormulaSettings formulaGlory;
        private FormulaSettings formulaGrade;
        private int maxRank = 99;
        private int maxLifes = 5;
        private int lifeCost = 15;
        private int lifesTimer = 300;
        private double pvpWinExpMult;
        private double pvpLoseExpMult;
        private double pvpWinGlory;
        private int pvpWinSoftMoney;
        private int winstrickMin;
        private int winstrickMax;
        private int winstrickTimer;
        /// <summary>
        /// Has no access modifier, so it is private; the loader reads non-public instance fields,
        /// so it is filled from the data like the rest.
        /// </summary>
        ChangeDamageMultiplierEffect winstrickDamage;
        private int manaPerRune = 5;
        private int nonColorCombinationMana = 1;
        private int pvpActivationCostLifes = 1;     // - цена активации PvP
        private int pvpSkipEnemyCost = 100;         // - цена HC пропуска врага

        public FormulaSettings FormulaGlory { get { return this.formulaGlory; } }
        public FormulaSettings FormulaGrade { get { return this.formulaGrade; } }

        public int MaxRank { get { return this.maxRank; } }
        public int MaxLifes { get { return this.maxLifes; } }
        public int LifeCost { get { return this.lifeCost; } }
        public int LifesTimer { get { return this.lifesTimer; } }

        public double PvpWinExpMult { get { return this.pvpWinExpMult; } }
        public double PvpLoseExpMult { get { return this.pvpLoseExpMult; } }
        public double PvpWinGlory { get { return this.pvpWinGlory; } }
        public int PvpWinSoftMoney { get { return this.pvpWinSoftMoney; } }
        public int WinstrickMin { get { return this.winstrickMin; } }
        public int WinstrickMax { get { return this.winstrickMax; } }
        public int WinstrickTimer { get { return this.winstrickTimer; } }
        public ChangeDamageMultiplierEffect WinstrickDamage { get { return this.winstrickDamage; } }

        public int ManaPerRune { get { return this.manaPerRune; } }
        public int NonColorCombinationMana { get { return this.nonColorCombinationMana; } }
        public int PvpActivationCostLifes { get { return this.pvpActivationCostLifes; } }
        public int PvpSkipEnemyCost { get { return this.pvpSkipEnemyCost; } }
    }
}
