/*
 * On click, opens the support page in a variant chosen from the device's system language. Nothing
 * happens while a state switch is in progress.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UI.DialogWindows;
using Localization;

/// <summary>
/// Button script for opening the support page in the system's language.
/// </summary>
public class SettingsButtonCredits : MonoBehaviour, IPointerClickHandler
{
    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        if (StateManager.IsSwitching)
            return;
        // Uses the first two letters of the SystemLanguage name in upper case: German gives GE,
        // French FR, English EN and Russian RU. English and all other languages open the page
        // without a language parameter.
        switch (Application.systemLanguage.ToString().Substring(0, 2).ToUpper())
        {
            case "GE":
                Application.OpenURL("https://game-support.example/a/heroes-and-puzzles/?p=all&l=de");
                break;
            case "FR":
                Application.OpenURL("https://game-support.example/a/heroes-and-puzzles/?p=all&l=fr");
                break;
            case "EN":
                Application.OpenURL("https://game-support.example/a/heroes-and-puzzles/?p=all");
                break;
            case "RU":
                Application.OpenURL("https://game-support.example/a/heroes-and-puzzles/?p=all&l=ru");
                break;
            default:
                Application.OpenURL("https://game-support.example/a/heroes-and-puzzles/?p=all");
                break;
        }
    }
}
