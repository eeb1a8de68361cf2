/*
 * Defers a battle start until the state manager enters the Battle state. As a state subscriber, it
 * waits for that state's Start event and then calls StartBattle on the current StateBattle with
 * the stored mode and event settings.
 */
using System;
using Elsarex.Framework;

namespace Game.Battle {
    using Game.Settings;

    public class BattleStarter : StateManager.ISubscriber, ISubscriber<StateChangeData, StateManager.State> {
        private BattleController.Mode battleMode;
        private EventSettings eventInfo;

        public BattleStarter(BattleController.Mode battleMode, EventSettings eventInfo = null)
        {
            this.battleMode = battleMode;
            this.eventInfo = eventInfo;
            if (battleMode == BattleController.Mode.Event)
            {
                if (eventInfo == null)
                {
                    // Event mode cannot start without event settings, so construction fails early.
                    throw new Exception(string.Format("Inconsistent argments: {0} {1}", battleMode, eventInfo));
                }
            }
        }

        void ISubscriber<StateChangeData, StateManager.State>.Event(StateChangeData eventData,
            StateManager.State eventId) {
            // Unsubscribes on the first notification of any kind, so it acts at most once; if that
            // notification is not the Battle start, no battle starts.
            StateManager.UnSubscribe(this, StateManager.State.Battle);
            if (eventId != StateManager.State.Battle || eventData.Event != StateManager.StateEvent.Start) {
                return;
            }
            (StateManager.Current as StateBattle).StartBattle(battleMode, eventInfo);
        }
    }

}
