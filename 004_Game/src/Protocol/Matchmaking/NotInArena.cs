namespace Protocol.Matchmaking
{
    public sealed class NotInArena : Message
    {
    }
}
