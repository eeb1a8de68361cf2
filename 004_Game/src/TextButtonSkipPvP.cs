/*
 * On Awake, localizes the label using its own text as the tag and puts the skip cost into the
 * format placeholder. It also subscribes so the enclosing button is disabled when the
 * ready-to-fight timer nears its end.
 */
using Game.Common;
using Game.Settings;
using Localization;
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public sealed class TextButtonSkipPvP : MonoBehaviour
{
    private void Awake()
    {
        var text = GetComponent<Text>();
        Localizer.LocalizeAndShow(text, text.text);
        text.text = String.Format(text.text, SingletonBehaviour<PlayerSettings>.Instance.PvpSkipEnemyCost);
        // Removing before adding keeps exactly one subscription for this object, even if Awake
        // runs again.
        ReadyToFightTimer.OnTimerEnd -= DisableButtonOnTimerEnd;
        ReadyToFightTimer.OnTimerEnd += DisableButtonOnTimerEnd;
    }

    private void DisableButtonOnTimerEnd(object sender, EventArgs e)
    {
        var button = GetComponentInParent<Button>();
        // The static event can fire after this object has been destroyed, so the Unity null check
        // on this guards the call.
        if (this && button != null)
        {
            DisableUI.SetEnabled(button.gameObject, false);
        }
    }

    private void OnDestroy()
    {
        ReadyToFightTimer.OnTimerEnd -= DisableButtonOnTimerEnd;
    }
}
