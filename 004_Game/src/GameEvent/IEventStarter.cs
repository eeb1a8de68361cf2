/*
 * Adds event start outcomes to the PvP contracts: too few attempts, unavailability with a reason,
 * and an updated attempt count with its timer.
 */
using System;

namespace GameEvent {
    internal interface IEventStarter : Match3.Game.Interfaces.IPvP, Match3.Game.Interfaces.IBaseInterface {
        void NotEnoughAttempts();
        void NotAvailable(int eventId, Protocol.Matchmaking.EventNotAvailable.ReasonType reason);
        void AttemptsUpdated(int attemptsCount, DateTime timer);
    }
}
