// Stand-in for the OpenIAB (OnePF) plugin's OpenIABEventManager: the scene object through which the
// native billing side reports back. Here only the OpenIAB stand-in raises its events.
using System;
using OnePF;
using UnityEngine;

public class OpenIABEventManager : MonoBehaviour
{
    public static event Action billingSupportedEvent;
    public static event Action<string> billingNotSupportedEvent;
    public static event Action<Inventory> queryInventorySucceededEvent;
    public static event Action<string> queryInventoryFailedEvent;
    public static event Action<Purchase> purchaseSucceededEvent;
    public static event Action<int, string> purchaseFailedEvent;
    public static event Action<Purchase> consumePurchaseSucceededEvent;
    public static event Action<string> consumePurchaseFailedEvent;
    public static event Action<string> transactionRestoredEvent;
    public static event Action restoreSucceededEvent;
    public static event Action<string> restoreFailedEvent;

    internal static void RaiseBillingSupported()
    {
        if (billingSupportedEvent != null) billingSupportedEvent();
    }

    internal static void RaiseQueryInventorySucceeded(Inventory inventory)
    {
        if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(inventory);
    }

    internal static void RaisePurchaseFailed(int errorCode, string error)
    {
        if (purchaseFailedEvent != null) purchaseFailedEvent(errorCode, error);
    }

    internal static void RaiseConsumePurchaseFailed(string error)
    {
        if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(error);
    }

    internal static void RaiseRestoreSucceeded()
    {
        if (restoreSucceededEvent != null) restoreSucceededEvent();
    }
}
