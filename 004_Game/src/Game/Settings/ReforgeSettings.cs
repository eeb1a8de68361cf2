/*
 * Holds one float, luckCoef, with a default of 0.1 that the JSON key of the same name replaces.
 */
using Game.Common;

namespace Game.Settings
{
    public sealed class ReforgeSettings : SingletonBehaviour<ReforgeSettings>
    {
        private float luckCoef = 0.1f;

        public float LuckCoef
        {
            get
            {
                return luckCoef;
            }
        }
    }
}
