/*
 * A result that exposes the loaded PlayerStats alongside the Status it inherits from Result.
 */
using Com.Google.Android.Gms.Common.Api;
using Facebook.Unity;
using Facebook.Unity.Mobile.Android;
using UnityEngine;

namespace Com.Google.Android.Gms.Games.Stats
{
    public interface Stats_LoadPlayerStatsResult : Com.Google.Android.Gms.Common.Api.Result
    {
        PlayerStats getPlayerStats();
    }
}
