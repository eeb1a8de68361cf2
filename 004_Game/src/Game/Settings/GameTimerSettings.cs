/*
 * Singleton behaviour holding the player's move timer: a base duration and a bonus duration of 15
 * each, a bonus-time flag that starts true, and two FormulaSettings for damage.
 */
using Game.Common;
using UnityEngine;

namespace Game.Settings
{
    /// <summary>
    /// Settings for player’s move timer
    /// </summary>
    public sealed class GameTimerSettings : SingletonBehaviour<GameTimerSettings>
    {
        private int duration = 15;
        public int Duration { get { return this.duration; } }

        private int bonusDuration = 15;
        public int BonusDuration { get { return this.bonusDuration; } }

        private bool giveBonusTime = true;
        public bool GiveBonusTime { get { return this.giveBonusTime; } }

        private FormulaSettings damageFormula1;
        public FormulaSettings DamageFormula1 { get { return this.damageFormula1; } }

        private FormulaSettings damageFormula2;
        public FormulaSettings DamageFormula2 { get { return this.damageFormula2; } }
    }
}
