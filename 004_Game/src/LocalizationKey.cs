/*
 * Turns a serialized key name into translated text. The name is matched, ignoring case, against
 * the public static fields of LocalizationConstants using reflection. The matched field's string
 * value is then looked up through LocalizationManager, and both field and text are cached until
 * Key is set again.
 */
using UnityEngine;
using System;
using System.Reflection;

[System.Serializable]
public class LocalizationKey
{
    [SerializeField]
    private string key = string.Empty;
    public string Key
    {
        // Clearing both caches makes the next Localizated read search the fields again for the new
        // name.
        set { key = value; constField = null; cachedString = null; }
        get { return key; }
    }

    private const string EMPTY_KEY = "Localization key is empty";
    private const string NOT_FOUND = "Localization not contains key = ";

    [NonSerialized]
    private FieldInfo constField;
    private string cachedString;

    public string Localizated
    {
        get
        {
            Type constType = typeof(LocalizationConstants);
            string lkey = key.ToLower();
            if (constField != null)
            {
                if (cachedString != null)
                    return cachedString;

                // A matched field whose text came back null is looked up again on every read,
                // because a null cachedString counts as not cached.
                return LocalizationManager.GetLocalizationString(constField.GetValue(null) as string);
            }
            else
            {
                FieldInfo[] fields = constType.GetFields(BindingFlags.Public | BindingFlags.Static);
                for (int ia = 0, ib = fields.Length; ia < ib; ia++)
                    if (fields[ia].Name.ToLower() == lkey)
                    {
                        constField = fields[ia];
                        return cachedString = LocalizationManager.GetLocalizationString(constField.GetValue(null) as string);
					}
            }

            // Reached only when no field name matched; the message tells an empty key apart from
            // an unknown one.
            return string.IsNullOrEmpty(key) ? EMPTY_KEY : NOT_FOUND + key;
        }
    }
}
