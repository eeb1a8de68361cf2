/*
 * Calls static Java methods, either returning a T or returning nothing.
 */
using UnityEngine;

namespace Facebook.Unity.Mobile.Android
{
    internal interface IAndroidJavaClass
    {
        T CallStatic<T>(string methodName);

        void CallStatic(string methodName, params object[] args);
    }
}
