/*
 * Singleton with two experience multipliers: the first one defaults to 1 and the repeat one to
 * 0.15, unless the data overrides them.
 */
namespace Base
{
    public sealed class PvE : SingletonBehaviour<PvE>
    {
        private float xpFirstMultiplier = 1;
        private float xpRepeatMultiplier = .15f;

        public float ExperienceFirstMultiplier
        {
            get { return this.xpFirstMultiplier; }
        }

        public float ExperienceRepeatMultiplier
        {
            get { return this.xpRepeatMultiplier; }
        }
    }
}
