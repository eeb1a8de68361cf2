/*
 * Declares turn-driven mechanics: finish-turn and passive-turn markers with no settings, and a
 * start-turn variant that carries a turn number.
 */
using System;

namespace Base
{
    [ClassByType("ON_FINISH_TURN")]
    [Serializable]
    public class OnFinishTurnMechanics : AbilityMechanics
    {
    }

    [ClassByType("ON_PASSIVE_TURN")]
    [Serializable]
    public class OnPassiveTurnMechanics : AbilityMechanics
    {
    }

    [ClassByType("ON_START_TURN")]
    [Serializable]
    public class OnStartTurnMechanics : AbilityMechanics
    {
        private int turnNumber;

        public int TurnNumber
        {
            get { return turnNumber; }
        }
    }
}
