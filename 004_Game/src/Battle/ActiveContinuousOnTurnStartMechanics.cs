/*
 * While active, it applies its effects at the start of turns chosen by OnMyTurn. True matches
 * turns whose active player is the owner's player, and false matches the other player's turns.
 * ApplyEffectsOnActivation adds one extra application at the moment of activation. The cast
 * requires the configured event to be a StartTurnEvent.
 */
namespace Battle
{
    public class ActiveContinuousOnTurnStartMechanics : ActiveContinuousMechanics
    {
        private Base.ActiveContinuousOnTurnStartMechanics info;
        public ActiveContinuousOnTurnStartMechanics(Base.ActiveContinuousOnTurnStartMechanics info) : base(info)
        {
            this.info = info;
        }

        protected override void ActivateMechanics()
        {
            base.ActivateMechanics();
            if (info.ApplyEffectsOnActivation)
            {
                ApplyForEachEffect(new StartTurnArgs(Owner.Owner));
            }
        }

        protected override void ReactOnEvent(Event @event)
        {
            var e = (StartTurnEvent) @event;
            if (this.info.OnMyTurn == (e.ActivePlayer == Owner.Owner))
            {
                ApplyForEachEffect(new StartTurnArgs(Owner.Owner));
            }
        }
    }
}
