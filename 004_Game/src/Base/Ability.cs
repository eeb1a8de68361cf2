/*
 * Ability data that pairs optional mechanics with effects, an animation duration (default 10) and
 * an activation priority; it derives activity and mana cost from the mechanics.
 */
using System;

namespace Base
{
    [Serializable]
    public class Ability : ImagedInfo<Ability>
    {
        #region PRIVATE FIELDS
        private AbilityMechanics mechanics;
        private Effect[] effects;

        private int activationPriority;

        private int animationDuration = 10;
        #endregion

        #region PUBLIC PROPERTIES
        public AbilityMechanics Mechanics => mechanics;

        public Effect[] Effects => effects;

        /// <summary>
        /// Without mechanics the ability never counts as active.
        /// </summary>
        public bool IsActive => mechanics != null && mechanics.IsActive;

        /// <summary>
        /// Virtual so subclasses can supply their own cost; returns null when there are no
        /// mechanics.
        /// </summary>
        public virtual FormulaSettings ManaCost => mechanics == null ? null : mechanics.ManaCost;

        public int AnimationDuration => animationDuration;

        public int ActivationPriority => activationPriority;
        #endregion
    }
}
