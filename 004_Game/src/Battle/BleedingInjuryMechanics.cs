/*
 * Continuous negative ability placed on the enemy player: activation registers it with the enemy,
 * and each matching turn start applies its effects while it is active. The first matching turn
 * uses default args and then records the enemy's last damage without defence. Later turns reuse
 * that recorded value. Cancel and expiry remove it from the enemy.
 */
namespace Battle
{
    public class BleedingInjuryMechanics : ActiveContinuousMechanics, ICancellable
    {
        private Base.BleedingInjuryMechanics info;
        private int lastDamage;
        private Player enemy;
        private bool wasDamage;
        public BleedingInjuryMechanics(Base.BleedingInjuryMechanics info) : base(info)
        {
            this.info = info;
        }

        EffectType ICancellable.GetEffectType()
        {
            return EffectType.Bleeding;
        }

        int ICancellable.GetTurnsCount()
        {
            return Turns;
        }

        protected override void ReactOnEvent(Event @event)
        {
            // The configured event is expected to be a StartTurnEvent. OnMyTurn chooses between
            // the owner's player's turns and the enemy's turns.
            var stratTurn = @event as StartTurnEvent;
            if (this.info.OnMyTurn == (stratTurn.ActivePlayer == Owner.Owner))
            {
                if (wasDamage)
                {
                    ApplyForEachEffect(new BleedingInjuryArgs(false, lastDamage));
                }
                else
                {
                    ApplyForEachEffect(new BleedingInjuryArgs());
                    lastDamage = enemy.LastDamageWithoutDefence;
                    wasDamage = true;
                }
            }
        }

        protected override void ActivateMechanics()
        {
            base.ActivateMechanics();
            enemy = Game.Instance.GetEnemyOf(Owner.Owner);
            enemy.AddNegative(this);
            // Cleared so the first turn after a new activation records a fresh damage value.
            wasDamage = false;
        }

        public void Cancel()
        {
            DeactivateMechanics();
            wasDamage = false;
        }

        protected override void DeactivateMechanics()
        {
            base.DeactivateMechanics();
            // Zeroing turns stops further reactions and the countdown when the ability is canceled
            // from outside.
            turns = 0;
            if (enemy != null)
            {
                enemy.RemoveNegative(this);
            }
        }
    }
}
