/*
 * Bonus runes are colored runes that fire an effect once when destroyed. A bomb calls
 * Field.Destroy around its cell with its Radius, and a line calls it along its Axis. Activation
 * can be switched off through IRuneActivatable, as RuneMixture does before consuming them.
 */
using Match3.Common;
using Match3.Field;

namespace Match3.Runes
{
    public abstract class RuneBonus : RuneColored, IRuneActivatable
    {
        private bool activated = false;

        protected abstract void OnActivate();

        /// <summary>
        /// Starts with activation on destroy enabled. The explicit interface property can only be
        /// reached through an IRuneActivatable cast.
        /// </summary>
        internal RuneBonus(HeroClass @class, Field.Field field) : base(@class, field)
        {
            ((IRuneActivatable)this).ActivateOnDestroy = true;
        }

        /// <summary>
        /// The activated flag limits OnActivate to one call. With ActivateOnDestroy off, the rune
        /// is removed with no effect.
        /// </summary>
        protected override void OnDestroy()
        {
            if (((IRuneActivatable)this).ActivateOnDestroy)
            {
                if (activated)
                    return;
                activated = true;
                OnActivate();
            }
            base.OnDestroy();
        }

        bool IRuneActivatable.ActivateOnDestroy { get; set; }

        public override string ToString()
        {
            return GetType().Name.Remove(0, typeof(RuneBonus).Name.Length) + " (" + Class.ToFlagsString() + ")";
        }
    }

    public sealed class RuneBonusBomb : RuneBonus
    {
        internal RuneBonusBomb(int radius, HeroClass @class, Field.Field field) : base(@class, field)
        {
            Radius = radius;
        }

        public int Radius { get; private set; }

        protected override void OnActivate()
        {
            // Runs from OnDestroy before the rune leaves its cell, so Cell is still the bomb's
            // position.
            Field.Destroy(Cell, false, Axis.None, Radius);
        }
    }

    public sealed class RuneBonusLine : RuneBonus
    {
        internal RuneBonusLine(Axis axis, HeroClass @class, Field.Field field) : base(@class, field)
        {
            Axis = axis;
        }

        public Axis Axis { get; private set; }

        protected override void OnActivate()
        {
            Field.Destroy(Cell, false, Axis, 0);
        }
    }
}
