/*
 * Keeps an int only in encoded form: the value is XORed with a random per-instance key and written
 * as a decimal string, and a token from a shared static table is inserted into it. Reading strips
 * the token and XORs back. SetGarbage replaces the table, and each instance made with the int
 * constructor re-encodes itself through onGarbageChanged, reading with the old table before
 * writing with the new one.
 */
using System.Collections.Generic;
using UnityEngine;

public class SecureInt
{
    private static string[] garbageArray = new string[] { "3jtn32npitun14", "r3fi2tij5234", "2l5k2otjio243r25" };
    private static int garbageIndex = 0;
    private int selfGarbageIndex = 0;
    private int intGarbage = 0;
    private string secureValue = "0";
    private static System.Action<string[], string[]> onGarbageChanged = null;

    public SecureInt()
    {
    }

    public SecureInt(int value)
    {
        SecureInt.onGarbageChanged += new System.Action<string[], string[]>(this.OnGarbageChanged);
        // The key falls in 5253..6253.
        this.intGarbage = (int)(UnityEngine.Random.value * 1000f + 5253f);
        this.Value = value;
    }

    public static void SetGarbage(List<string> newGarbage)
    {
        if (newGarbage == null || newGarbage.Count <= 0)
            return;

        string[] oldArray = SecureInt.garbageArray;
        SecureInt.garbageArray = newGarbage.ToArray();

        for (int i = 0; i < SecureInt.garbageArray.Length; i++)
            SecureInt.garbageArray[i] = Constants.StringCompress(SecureInt.garbageArray[i]);

        SecureInt.garbageIndex = UnityEngine.Random.Range(0, SecureInt.garbageArray.Length);

        // Exceptions thrown by subscribers are swallowed.
        if (SecureInt.onGarbageChanged != null)
        {
            try
            {
                SecureInt.onGarbageChanged(oldArray, SecureInt.garbageArray);
            }
            catch
            {
            }
        }
    }

    public int Value
    {
        get
        {
            return this.Get(SecureInt.garbageArray);
        }
        set
        {
            this.Set(SecureInt.garbageArray, value);
        }
    }

    private int Get(string[] garbage)
    {
        string garbageStr = garbage[this.selfGarbageIndex];
        // If the remainder does not parse, 0 is returned without the XOR.
        string valueStr = this.secureValue.Replace(garbageStr, string.Empty);
        int intValue = 0;

        if (int.TryParse(valueStr, out intValue))
            intValue = intValue ^ this.intGarbage;

        return intValue;
    }

    private void Set(string[] garbage, int value)
    {
        // The index is shared, so writes on any instance rotate through the tokens.
        this.selfGarbageIndex = SecureInt.garbageIndex = (SecureInt.garbageIndex + 1) % garbage.Length;
        string garbageStr = garbage[this.selfGarbageIndex];
        string valueStr = (value ^ this.intGarbage).ToString();
        // Example: key 5300 and value 100 give 5328. Random.Range(2, 3) is 2, so the token goes
        // between "53" and "28".
        this.secureValue = valueStr.Insert(UnityEngine.Random.Range(valueStr.Length / 2, valueStr.Length - 1), garbageStr);
    }

    private void OnGarbageChanged(string[] old, string[] current)
    {
        int value = this.Get(old);
        this.Set(current, value);
    }
}
