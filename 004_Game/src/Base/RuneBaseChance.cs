/*
 * Holds one configurable base chance per HeroClass on a MultitonBehaviour keyed by HeroClass. The
 * class field carries the MultitoneId attribute, and chance starts at DEFAULT_CHANCE (1).
 */
using Match3.Mechanics.Common;
using Match3;

namespace Base
{
    public class RuneBaseChance : MultitonBehaviour<HeroClass, RuneBaseChance>
    {
        public const int DEFAULT_CHANCE = 1;

        private int id;
        [MultitoneId]
        private HeroClass @class;
        private int chance = DEFAULT_CHANCE;

        public HeroClass Class
        {
            get { return @class; }
        }

        public int Chance
        {
            get { return chance; }
        }
    }
}
