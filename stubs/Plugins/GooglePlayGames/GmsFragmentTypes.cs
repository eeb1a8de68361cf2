// Stand-in for the Google Play Games plugin's JNI binding types (Com.Google.Android.Gms) that the
// in-tree fragment (004_Game/src/Com/Google) names but does not hold. Nothing uses them; they are empty.
namespace Com.Google.Android.Gms.Common.Api
{
    public class Status
    {
    }

    public interface PendingResult<R>
    {
    }

    public interface GoogleApiClient
    {
    }
}

namespace Com.Google.Android.Gms.Games.Stats
{
    public class Stats_LoadPlayerStatsResultObject
    {
    }

    public interface PlayerStats
    {
    }
}
