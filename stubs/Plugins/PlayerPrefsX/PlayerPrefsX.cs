// Stand-in for the community PlayerPrefsX helper (longs and int arrays in PlayerPrefs). Values are
// stored as text through UnityEngine.PlayerPrefs.
using System.Globalization;
using System.Linq;

public static class PlayerPrefsX
{
    public static void SetLong(string key, long value)
    {
        UnityEngine.PlayerPrefs.SetString(key, value.ToString(CultureInfo.InvariantCulture));
    }

    public static long GetLong(string key)
    {
        long value;
        return long.TryParse(UnityEngine.PlayerPrefs.GetString(key, string.Empty), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0L;
    }

    public static void DeleteLongKey(string key)
    {
        UnityEngine.PlayerPrefs.DeleteKey(key);
    }

    public static void SetIntArray(string key, int[] intArray)
    {
        UnityEngine.PlayerPrefs.SetString(key, string.Join(",", intArray.Select(i => i.ToString(CultureInfo.InvariantCulture))));
    }

    public static int[] GetIntArray(string key)
    {
        var text = UnityEngine.PlayerPrefs.GetString(key, string.Empty);
        if (string.IsNullOrEmpty(text)) return new int[0];
        return text.Split(',').Select(s => int.Parse(s, CultureInfo.InvariantCulture)).ToArray();
    }
}
