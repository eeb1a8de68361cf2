/*
 * Super runes fire an effect once when destroyed, aimed at an activation rune. That rune is either
 * the one passed to ActivateWith or, if none was given, the one ChooseActivationRune returns. If
 * neither yields a rune, the super rune is destroyed with no effect.
 */
namespace Match3.Runes
{
    public abstract class RuneSuper : Rune, IRuneActivatable
    {
        private bool activated = false;

        protected abstract Rune ChooseActivationRune();

        protected abstract void OnActivate();

        internal RuneSuper(Field.Field field) : base(field)
        {
            ((IRuneActivatable)this).ActivateOnDestroy = true;
        }

        public Rune ActivationRune { get; private set; }

        /// <summary>
        /// forceActivate skips CanActivateWith. With destroy false, the rune is only stored for a
        /// later destroy.
        /// </summary>
        internal bool ActivateWith(Rune rune, bool destroy, bool forceActivate = false)
        {
            if (forceActivate || CanActivateWith(rune))
            {
                ActivationRune = rune;
                if (destroy)
                    Destroy();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Accepts plain colored and wild runes; refuses bonus runes and any rune that is not
        /// movable.
        /// </summary>
        internal virtual bool CanActivateWith(Rune rune)
        {
            return rune != null && rune.IsMovable && rune is RuneColored && !(rune is RuneBonus);
        }

        protected override void OnDestroy()
        {
            if (((IRuneActivatable)this).ActivateOnDestroy)
            {
                if (activated)
                    return;
                activated = true;
                // The activated flag makes this run once, even if OnDestroy is reached again.
                if (ActivationRune != null || (ActivationRune = ChooseActivationRune()) != null)
                    OnActivate();
            }
            base.OnDestroy();
        }

        bool IRuneActivatable.ActivateOnDestroy { get; set; }

        public override string ToString()
        {
            return GetType().Name.Remove(0, typeof(RuneSuper).Name.Length);
        }
    }
}
