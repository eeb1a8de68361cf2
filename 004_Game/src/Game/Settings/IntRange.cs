/*
 * Integer range with public min and max, defaulting to 0 and 1, plus a subclass adding a string
 * key. Random passes max + 1 as the upper bound to Match3.Random.Range and returns min when max is
 * not above it; Clamp bounds a value by both ends.
 */
using Game.Common;

namespace Game.Settings
{
    public class Range
    {
        public int min = 0;
        public int max = 1;

        protected Range()
        {

        }

        public Range(int min, int max)
        {
            this.min = min;
            this.max = max;
        }

        public int Random
        {
            get { return (max > min) ? Match3.Random.Range(this.min, (this.max + 1)) : this.min; }
        }

        public int Clamp(int value)
        {
            return Mathf.Clamp(value, min, max);
        }
    }

    public class RangeWithKey : Range
    {
        public string key;

        protected RangeWithKey()
        {

        }

        public RangeWithKey(string key, int min, int max) : base(min, max)
        {
            this.key = key;
        }
    }
}
