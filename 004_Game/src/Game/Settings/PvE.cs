/*
 * Holds two float multipliers read from the JSON keys xpFirstMultiplier and xpRepeatMultiplier,
 * exposed under longer property names; defaults of 1 and 0.15 apply when the keys are missing.
 */
using Game.Common;

namespace Game.Settings
{
    public sealed class PvE : SingletonBehaviour<PvE>
    {
        private float xpFirstMultiplier = 1f;

        public float ExperienceFirstMultiplier
        {
            get
            {
                return xpFirstMultiplier;
            }
        }

        private float xpRepeatMultiplier = 0.15f;

        public float ExperienceRepeatMultiplier
        {
            get
            {
                return xpRepeatMultiplier;
            }
        }
    }
}
