/*
 * Singleton settings for the match timer: a duration, a bonus duration with a flag that turns the
 * bonus on or off, and two formula records. Both durations default to 15 and the flag defaults to
 * on unless the data overrides them.
 */
namespace Base
{
    using Match3.Mechanics.Common;

    public sealed class GameTimerSettings : SingletonBehaviour<GameTimerSettings>
    {
        private int duration = 15;
        private int bonusDuration = 15;
        private bool giveBonusTime = true;

        /// <summary>
        /// The data may give these as numeric ids; the loader then fills them with the record that
        /// has that id only after every asset is parsed.
        /// </summary>
        private FormulaSettings damageFormula1;
        private FormulaSettings damageFormula2;

        public int Duration
        {
            get { return duration; }
        }

        public int BonusDuration
        {
            get { return bonusDuration; }
        }

        public bool GiveBonusTime
        {
            get { return giveBonusTime; }
        }

        public FormulaSettings DamageFormula1 { get { return this.damageFormula1; } }
        public FormulaSettings DamageFormula2 { get { return this.damageFormula2; } }
    }
}
