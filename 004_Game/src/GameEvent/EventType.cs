/*
 * Four event kinds numbered 0 to 3 in listed order, with Unknown as 0 and therefore the default
 * value.
 */
namespace GameEvent
{
    public enum EventType
    {
        Unknown,
        Bank,
        BigBoss,
        Invasion
    }
}
