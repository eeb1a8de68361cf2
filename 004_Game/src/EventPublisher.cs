/*
 * Publisher keyed by every value of the enum E. Its group methods subscribe or unsubscribe one
 * subscriber for each enum value whose bits are all set in a combined flags value.
 */
using System;
using System.Linq;
using Elsarex.Framework;

public class EventPublisher<E, D> : PublisherMassMultiType<E, D> where E : struct, IConvertible
{
    public EventPublisher() : base((E[])Enum.GetValues(typeof(E)))
    {
    }

    public void AddGroup(E events, ISubscriber<D, E> subscriber)
    {
        foreach (E eventType in Enum.GetValues(typeof(E)))
        {
            // A zero-valued enum member passes Contains for any group, so it is always included.
            if (events.Contains(eventType))
            {
                Add(eventType, subscriber, eventType);
            }
        }
    }

    public void RemoveGroup(E events, ISubscriber<D, E> subscriber)
    {
        foreach (E eventType in Enum.GetValues(typeof(E)))
        {
            if (events.Contains(eventType))
            {
                Remove(eventType, subscriber);
            }
        }
    }
}
