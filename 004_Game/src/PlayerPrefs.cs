/*
 * Wraps UnityEngine.PlayerPrefs so that keys and values are stored in an obscured form. Keys and
 * string values go through a per-character XOR and are then hex-encoded. Ints and floats are XORed
 * with fixed constants, and longs are stored as XORed decimal strings. Because XOR undoes itself,
 * each getter applies the same transform to the stored value and to the default it passes in, so a
 * missing key returns the caller's default.
 */
using System;
using System.Text;
using UnityEngine;

internal sealed class PlayerPrefs
{
    public static bool HasKey(string key)
    {
        return UnityEngine.PlayerPrefs.HasKey(Encrypt(key));
    }

    public static void DeleteKey(string key)
    {
        UnityEngine.PlayerPrefs.DeleteKey(Encrypt(key));
    }

    public static void DeleteAll()
    {
        UnityEngine.PlayerPrefs.DeleteAll();

        // Save and DeleteAll each also force a full garbage collection.
        GC.Collect();
    }

    public static void Save()
    {
        UnityEngine.PlayerPrefs.Save();

        GC.Collect();
    }

    public static void SetString(string key, string value)
    {
        UnityEngine.PlayerPrefs.SetString(Encrypt(key), Encrypt(value));
    }

    public static string GetString(string key, string defaultValue = "")
    {
        // A stored value that is not valid lowercase hex of even length decodes to an empty
        // string, not to defaultValue.
        return Decrypt(UnityEngine.PlayerPrefs.GetString(Encrypt(key), Encrypt(defaultValue)));
    }

    public static void SetInt(string key, int value)
    {
        UnityEngine.PlayerPrefs.SetInt(Encrypt(key), Crypt(value));
    }

    public static int GetInt(string key, int defaultValue = 0)
    {
        return Crypt(UnityEngine.PlayerPrefs.GetInt(Encrypt(key), Crypt(defaultValue)));
    }

    public static void SetLong(string key, long value)
    {
        string sValue = value.ToString();
        UnityEngine.PlayerPrefs.SetString(Encrypt(key), Crypt(sValue));
    }

    public static long GetLong(string key, long defaultValue = 0)
    {
        string value = Crypt(UnityEngine.PlayerPrefs.GetString(Encrypt(key), Crypt(defaultValue.ToString())));
        long result = defaultValue;
        // A stored string that no longer parses as a long falls back to defaultValue.
        if (long.TryParse(value, out result))
        {
            return result;
        }

        return defaultValue;
    }

    public static void SetFloat(string key, float value)
    {
        UnityEngine.PlayerPrefs.SetFloat(Encrypt(key), Crypt(value));
    }

    public static float GetFloat(string key, float defaultValue = 0f)
    {
        return Crypt(UnityEngine.PlayerPrefs.GetFloat(Encrypt(key), Crypt(defaultValue)));
    }

#region Crypt methods
    static string StringToHex(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return string.Empty;
        }

        StringBuilder result = new StringBuilder(text.Length * 2);
        for (int i = 0, maxLength = text.Length; i < maxLength; i++)
        {
            // Writes two lowercase hex digits per character, matching the lowercase-only check in
            // HexToString.
            result.Append(string.Format("{0:x2}", Convert.ToUInt32(text[i])));
        }

        return result.ToString();
    }

    static string HexToString(string hex)
    {
        if (string.IsNullOrEmpty(hex))
        {
            return string.Empty;
        }
        if (hex.Length % 2 > 0)
        {
            return string.Empty;
        }

        StringBuilder result = new StringBuilder(hex.Length / 2);
        for (int i = 0, maxLength = hex.Length - 1; i < maxLength; i += 2)
        {
            string sub = hex.Substring(i, 2);
            // An uppercase digit or any other character makes the whole result empty.
            if (((sub[0] >= 'a' && sub[0] <= 'f') || (sub[0] >= '0' && sub[0] <= '9'))
                && ((sub[1] >= 'a' && sub[1] <= 'f') || (sub[1] >= '0' && sub[1] <= '9')))
            {
                result.Append(Convert.ToChar(Convert.ToUInt32(sub, 16)));
            }
            else
            {
                return string.Empty;
            }
        }

        return result.ToString();
    }

    static string Encrypt(string str)
    {
        return string.IsNullOrEmpty(str) ? string.Empty : StringToHex(Crypt(str));
    }

    static string Decrypt(string str)
    {
        // An empty or rejected hex string returns empty without applying Crypt.
        string hexStr = HexToString(str); str = hexStr;
        return string.IsNullOrEmpty(hexStr) ? string.Empty : Crypt(str);
    }

    /// <summary>
    /// XORs even indexes with 4 and odd indexes with 6. For example, "AB" (0x41, 0x42) becomes
    /// 0x45, 0x44, and applying Crypt again gives back "AB".
    /// </summary>
    static string Crypt(string str)
    {
        StringBuilder sb = new StringBuilder(str.Length);
        char c1 = '\0';
        char c2 = '\0';
        for (int i = 0, maxLength = str.Length; i < maxLength; i++)
        {
            c1 = (char)(2 << i % 2);
            c2 = (char)(2 << i % 1);
            sb.Append((char)(((uint)str[i]) ^ (c1 + c2)));
        }

        return sb.ToString();
    }

    static int Crypt(int value)
    {
        return value ^ 391268358;
    }

    static float Crypt(float value)
    {
        // Reinterprets the float's bits as an int, XORs them with the constant widened to long and
        // reads back the first four bytes. On little-endian platforms those bytes are the XORed
        // low 32 bits, so a second call restores the original float.
        return BitConverter.ToSingle(BitConverter.GetBytes(BitConverter.ToInt32(BitConverter.GetBytes(value), 0) ^ 2552718209L), 0);
    }
#endregion
}
