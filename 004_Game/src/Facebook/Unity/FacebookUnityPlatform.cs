/*
 * Platforms the SDK tells apart; Unknown is the default value.
 */
namespace Facebook.Unity
{
    internal enum FacebookUnityPlatform
    {
        Unknown,
        Android,
        IOS,
        WebGL,
        WebPlayer
    }
}
