/*
 * Watches for active abilities used by the configured party: the owner hero, any hero of the
 * owner's player, or the enemy player. On each such use it restarts its effects for Duration
 * FINISH_TURN events. A new match while it is running cancels the current effects before applying
 * them again. The active flag keeps the countdown idle when nothing is applied.
 */
namespace Battle
{
    public class OnActiveAbilityUsedMechanics : AbilityMechanics
    {
        private Base.OnActiveAbilityUsedMechanics info;
        private int turns;
        private bool active;
        public OnActiveAbilityUsedMechanics(Base.OnActiveAbilityUsedMechanics info) : base(info)
        {
            this.info = info;
        }

        protected override void OnEvent(Event @event)
        {
            if (Matches(@event))
            {
                if (turns > 0)
                {
                    DeactivateMechanics();
                }

                ActivateMechanics();
            }

            if (!active)
            {
                return;
            }

            if (@event.EventType == Base.AbilityMechanics.EventType.FINISH_TURN)
            {
                // Because the check is <= 0, a duration of 0 or 1 ends on the next FINISH_TURN: 0
                // drops to -1 and 1 drops to 0.
                if ((--turns) <= 0)
                {
                    DeactivateMechanics();
                }
            }
        }

        protected void ActivateMechanics()
        {
            turns = info.Duration;
            active = true;
            ApplyForEachEffect(new OnActivateAbilityArgs());
        }

        protected void DeactivateMechanics()
        {
            turns = 0;
            active = false;
            foreach (var element in Effects)
            {
                element.Cancel();
            }
        }

        private bool Matches(Event @event)
        {
            if (@event.EventType != Base.AbilityMechanics.EventType.ACTIVATE_ABILITY)
            {
                return false;
            }

            var e = (ActivateAbilityEvent) @event;
            // Activations of passive abilities are ignored.
            if (!e.IsActiveAbility)
            {
                return false;
            }

            switch (info.AbilityUsedBy)
            {
                case Base.OnDamageMechanics.EffectTarget.OWNER:
                    return Owner.Owner == e.Player && Owner == e.Hero;
                case Base.OnDamageMechanics.EffectTarget.MY_SQUAD:
                    return Owner.Owner == e.Player;
                case Base.OnDamageMechanics.EffectTarget.ENEMY_SQUAD:
                    return e.Player == Game.Instance.GetEnemyOf(Owner.Owner);
            }

            return false;
        }
    }
}
