/*
 * Loads player statistics: takes an API client and a flag, and returns a pending result of the
 * stats type.
 */
using Com.Google.Android.Gms.Common.Api;
using Facebook.Unity;
using Facebook.Unity.Mobile.Android;
using UnityEngine;

namespace Com.Google.Android.Gms.Games.Stats
{
    public interface Stats
    {
        Com.Google.Android.Gms.Common.Api.PendingResult<Stats_LoadPlayerStatsResultObject> loadPlayerStats(Com.Google.Android.Gms.Common.Api.GoogleApiClient arg_GoogleApiClient_1, bool arg_bool_2);
    }
}
