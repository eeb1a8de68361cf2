/*
 * A colored rune whose class starts at None and can be reassigned through a public setter that
 * hides the protected base setter.
 */
using Match3.Common;
using Match3.Field;

namespace Match3.Runes
{
    public sealed class RuneWild : RuneColored
    {
        internal RuneWild(Field.Field field) : base(HeroClass.None, field)
        {
        }

        public new HeroClass Class
        {
            get { return base.Class; }
            set { base.Class = value; }
        }
    }
}
