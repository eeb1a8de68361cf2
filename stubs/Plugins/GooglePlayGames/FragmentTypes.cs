// Stand-in for Google Play Games plugin types that the in-tree fragment (004_Game/src/GooglePlayGames)
// names but does not hold. Nothing in the game uses them; they are empty.
namespace GooglePlayGames
{
    internal interface TokenClient
    {
    }
}

namespace GooglePlayGames.Native.PInvoke
{
    internal class PlatformConfiguration
    {
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum ResponseStatus
    {
    }

    public enum CommonStatusCodes
    {
    }

    public class PlayerStats
    {
    }
}

namespace GooglePlayGames.BasicApi.Events
{
    public interface IEvent
    {
    }
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
    public class Invitation
    {
    }

    public class TurnBasedMatch
    {
    }
}

namespace GooglePlayGames.BasicApi.Nearby
{
    public struct EndpointDetails
    {
    }
}
