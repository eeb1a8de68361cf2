/*
 * Binds an input field to the player's name. A finished edit that matches the pattern is saved and
 * reported to analytics; anything else opens a localized error dialog. In both cases the field is
 * reset to the stored name and a click sound plays. The static InEdit flag mirrors the field's
 * focus and is refreshed every LateUpdate.
 */
using System;
using System.Text.RegularExpressions;
using Game.Common;
using Game.Settings;
using Localization;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using PlayerProgress = Local.PlayerProgress;
using TextDialog = UI.DialogWindows.TextDialog;
using UnityEngine.Events;
using UI.DialogWindows;

[RequireComponent(typeof(InputField))]
public sealed class InfoName : MonoBehaviour
{
    /// <summary>
    /// Four to ten ASCII letters, digits, underscores or hyphens: "abc" fails, and "ab_c-1" passes.
    /// </summary>
    private const string REGEXP = "^[a-zA-Z0-9_\\-]{4,10}$";
    private const string ERR_TITLE = "error name";
    private const string ERR_DESCR = "error name descr";

    private InputField field;
    private readonly Regex regex = new Regex(REGEXP);

    /// <summary>
    /// Static, so all instances share one flag and the last one updated in a frame decides its
    /// value.
    /// </summary>
    public static bool InEdit {get;private set;}

    private void Awake()
    {
        field = GetComponent<InputField>();
        field.onEndEdit.AddListener(OnEndInput);
        Refresh();

        InEdit = field.isFocused;
    }

    private void LateUpdate()
    {
        InEdit = field.isFocused;
    }

    public void Refresh()
    {
        field.text = PlayerProgress.Instance.Name;
    }

    private void OnEndInput(string text)
    {
        if (text != null && regex.IsMatch(text))
        {
            PlayerProgress.Instance.Name = text;
            PlayerProgress.Instance.Save();
            GameAnalyticsTracker.TutorialStep(GameAnalyticsTracker.TutorialSteps.TutorialStep18);
            GameAnalyticsTracker.ChangeName();
        }
        else
        {
            string title;
            Localizer.Instance.LocalizeAndFormat(ERR_TITLE, out title);

            string mess;
            Localizer.Instance.LocalizeAndFormat(ERR_DESCR, out mess);

            var dialog = Object.Instantiate(UI.WindowPrefabs.Instance.textDialogPrefab);

            var canvas = dialog.GetComponent<Canvas>();
            if (canvas != null)
            {
                // A high sorting order so the error dialog draws above other canvases.
                canvas.sortingOrder = 10000;
            }

            dialog.Show(title, mess, "OK");
        }

		// Shows the saved name after valid input, and restores the previous name after invalid
		// input.
		field.text = PlayerProgress.Instance.Name;

        SoundClick.Play();
    }
}
