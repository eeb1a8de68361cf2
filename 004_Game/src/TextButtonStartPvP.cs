/*
 * Once on Awake, localizes the label from a fixed tag and inserts the PvP activation cost in lives
 * into the localized format string.
 */
using Game.Common;
using Game.Settings;
using Localization;
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public sealed class TextButtonStartPvP : MonoBehaviour
{
    private void Awake()
    {
        var text = GetComponent<Text>();
        Localizer.LocalizeAndShow(text, "pvp search but");
        text.text = String.Format(text.text, SingletonBehaviour<PlayerSettings>.Instance.PvpActivationCostLifes);
    }
}
