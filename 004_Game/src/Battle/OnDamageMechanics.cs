/*
 * Reacts to DEAL_DAMAGE events that fit the configured cause, target side and minimum damage, and
 * applies its effects when the owner has at least MinMana. Durability limits how many times it can
 * fire.
 */
using System;

namespace Battle
{
    public class OnDamageMechanics : AbilityMechanics
    {
        /// <summary>
        /// Marks unlimited durability: the decrement stops at -1, so the count never reaches 0.
        /// </summary>
        private const int UNDEFINED = -1;
        private Base.OnDamageMechanics info;
        private int currentDurability = UNDEFINED;
        public OnDamageMechanics(Base.OnDamageMechanics info) : base(info)
        {
            this.info = info;
            currentDurability = info.MaxDurability;
        }

        protected override void OnEvent(Event @event)
        {
            // With MaxDurability 3, three applications bring durability to 0, and every later
            // event is ignored. With -1 it stays at -1 and keeps firing.
            if (currentDurability == 0)
            {
                return;
            }

            if (@event.EventType != Base.AbilityMechanics.EventType.DEAL_DAMAGE)
            {
                return;
            }

            var e = (DamageDealtEvent) @event;
            if (info.Cause != Base.OnDamageMechanics.DamageCause.ANY && info.Cause != e.Cause)
            {
                return;
            }

            bool shouldApply = false;
            switch (info.Target)
            {
                case Base.OnDamageMechanics.EffectTarget.OWNER:
                    // Fires when the owner's player is the victim and the damage is at least the
                    // formula value. A threshold of 10 accepts 10 and rejects 9.
                    shouldApply = e.Victim == Owner.Owner && !(e.Damage < Damage);
                    break;
                case Base.OnDamageMechanics.EffectTarget.MY_SQUAD:
                    break;
                case Base.OnDamageMechanics.EffectTarget.ENEMY_SQUAD:
                    shouldApply = e.Victim != Owner.Owner && !(e.Damage < Damage);
                    break;
            }

            if (shouldApply && Owner.Mana >= info.MinMana)
            {
                ApplyForEachEffect(new OnDamageArgs(e.Damage, e.AggressorSquad, e.VictimSquad));
                currentDurability = Math.Max(UNDEFINED, currentDurability - 1);
            }
        }

        protected int Damage
        {
            // The threshold is evaluated on each read from the owner's info, hero, player and
            // item, so it follows their current values.
            get { return FormulaManager.GetFormula(info.Damage, Owner.Info, Owner, Owner.Owner, null, item).ValueInt; }
        }
    }
}
