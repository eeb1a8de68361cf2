// Stand-in for the Facebook SDK for Unity types that the in-tree fragment (004_Game/src/Facebook)
// names but does not hold. Nothing in the game uses them; they are empty.
namespace Facebook.Unity
{
    public class AccessToken
    {
    }

    internal class ResultContainer
    {
    }

    internal interface IFacebookCallbackHandler
    {
    }

    internal interface IFacebookResultHandler
    {
    }
}
