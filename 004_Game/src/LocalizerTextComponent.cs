/*
 * Localizes a Text by a key, which is the custom tag or else the Text's initial contents, and
 * fills it with live game values chosen in the inspector. ApplyLocalization turns each chosen
 * variable id into a value through StringConstants and passes the values to the localizer. It lets
 * subclasses post-process the result, then optionally wraps it in a custom format. Start applies
 * this once, and ModifyWithCustomString swaps the wrapper format and applies again.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Localization;

public class LocalizerTextComponent : MonoBehaviour
{
    [SerializeField]
    private Text localizedText;
    [SerializeField]
    private string customLocalizationTag = string.Empty;
    [SerializeField]
    private StringConstants.GameVariablesIds[] localizationArguments;
    [SerializeField]
    private string customFormat;

    public Text LocalizedText
    {
        get
        {
            return localizedText;
        }
        set
        {
            localizedText = value;
        }
    }

    public string CustomLocalizationTag
    {
        get
        {
            return customLocalizationTag;
        }
        set
        {
            customLocalizationTag = value;
        }
    }

    public bool HasSimpleSettings
    {
        get
        {
            // True when there are no arguments and no wrapping format, so the key is localized as
            // it is.
            return (localizationArguments == null || localizationArguments.Length < 1) && string.IsNullOrEmpty(customFormat);
        }
    }

    private void Awake()
    {
        // The tag falls back to the Text's initial contents only when the Text is found here. A
        // Text assigned in the inspector keeps whatever tag was set, even an empty one.
        if (localizedText == null)
        {
            localizedText = GetComponent<Text>();
            if (customLocalizationTag == string.Empty)
            {
                customLocalizationTag = localizedText.text;
            }
        }
    }

    public void ModifyWithCustomString(string customFormat)
    {
        this.customFormat = customFormat;
        ApplyLocalization();
    }

    public void ApplyLocalization()
    {
        if (localizedText != null)
        {
            object[] localizationArgumentsValues = null;
            if (localizationArguments != null)
            {
                // Values are read on every apply, so a label shows the gold or portal cost current
                // at that moment. An id without a case yields null.
                localizationArgumentsValues = new object[localizationArguments.Length];
                for (int i = 0; i < localizationArgumentsValues.Length; i++)
                {
                    localizationArgumentsValues[i] = StringConstants.GetGameVariableValueById(localizationArguments[i]);
                }
            }

            try
            {
                string localized;
                Localizer.Instance.LocalizeAndFormat(customLocalizationTag, out localized, localizationArgumentsValues);
                localizedText.text = PostProcess(localized);
            }
            catch (Exception e)
            {
                Debug.LogError("Localization failed for " + localizedText.gameObject.name + ": " + e.Message, gameObject);
            }

            // The wrapper runs even if localization threw, and then wraps whatever the label
            // already held. Example: customFormat "{0}!" with localized "Go" gives "Go!".
            if(!string.IsNullOrEmpty(customFormat))
            {
                string formatString = localizedText.text;
                localizedText.text = string.Format(customFormat, formatString);
            }
        }
    }

    /// <summary>
    /// Subclasses reshape the localized string here, before it is shown and before the custom
    /// format wraps it; the base returns it unchanged.
    /// </summary>
    protected virtual string PostProcess(string localized)
    {
        return localized;
    }

    private void Start()
    {
        ApplyLocalization();
    }
}
