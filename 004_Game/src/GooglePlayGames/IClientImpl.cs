/*
 * Per-platform bridge that builds the native platform configuration from client settings and
 * creates a token client. It also fetches player stats for a native API client handle, returning
 * them through a status callback, and sets popup gravity on that handle.
 */
using System;

namespace GooglePlayGames
{
    internal interface IClientImpl
    {
        GooglePlayGames.Native.PInvoke.PlatformConfiguration CreatePlatformConfiguration(GooglePlayGames.BasicApi.PlayGamesClientConfiguration clientConfig);

        TokenClient CreateTokenClient(bool reset);

        void GetPlayerStats(IntPtr apiClientPtr, Action<GooglePlayGames.BasicApi.CommonStatusCodes, GooglePlayGames.BasicApi.PlayerStats> callback);

        void SetGravityForPopups(IntPtr apiClient, GooglePlayGames.BasicApi.Gravity gravity);
    }
}
