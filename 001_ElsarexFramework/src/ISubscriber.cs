/*
 * Generic receivers that take event data alone, or data with an event identifier.
 */
namespace Elsarex.Framework{
    public interface ISubscriberDataOnly<T>
    {
        void Event(T eventData);
    }

    public interface ISubscriber<T, E>
    {
        void Event(T eventData, E eventId);
    }
}
