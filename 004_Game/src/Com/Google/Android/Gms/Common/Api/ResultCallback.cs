/*
 * Callback contract for a finished result; R must implement Result.
 */
using Com.Google.Android.Gms.Common.Api;
using Facebook.Unity;
using Facebook.Unity.Mobile.Android;
using UnityEngine;

namespace Com.Google.Android.Gms.Common.Api
{
    public interface ResultCallback<R> where R : Result
    {
        void onResult(R arg_Result_1);
    }
}
