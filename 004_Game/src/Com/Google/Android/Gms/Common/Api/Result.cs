/*
 * Contract for an Android API result object that reports its Status.
 */
using Com.Google.Android.Gms.Common.Api;
using Facebook.Unity;
using Facebook.Unity.Mobile.Android;
using UnityEngine;

namespace Com.Google.Android.Gms.Common.Api
{
    public interface Result
    {
        Status getStatus();
    }
}
