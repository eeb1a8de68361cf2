/*
 * Holds the login state for the server: a 64-bit session key kept alongside its byte form, an
 * optional player secure string, and locale info built once from the device's UI culture and
 * current UTC offset. Construction fills the locale and then resets the key through
 * InvalidateSession.
 */
using System;
using System.Globalization;
using System.Text;
using Elsarex.Net.Protocol;

public class AuthInfo
{
    private byte[] sessionKeyBytes;

    private ulong sessionKey;

    public ulong SessionKey
    {
        get
        {
            return this.sessionKey;
        }
        set
        {
            this.sessionKey = value;
            // Bytes are refreshed on every set, so SessionKeyBytes always matches SessionKey;
            // BitConverter gives 8 bytes in the machine's byte order.
            this.sessionKeyBytes = BitConverter.GetBytes(this.sessionKey);
            this.HasSessionKey = true;
        }
    }

    public byte[] SessionKeyBytes
    {
        get
        {
            return this.sessionKeyBytes;
        }
    }

    public bool HasSessionKey
    {
        get;
        private set;
    }

    public string PlayerSecure
    {
        get;
        set;
    }

    public bool HasPlayerSecure
    {
        get
        {
            return !string.IsNullOrEmpty(this.PlayerSecure);
        }
    }

    public LocaleInfo LocaleInfo
    {
        get;
        private set;
    }

    /// <summary>
    /// Display name with parentheses and spaces removed, so "English (United States)" becomes
    /// "EnglishUnitedStates".
    /// </summary>
    private static string SystemLanguage
    {
        get
        {
            string displayName = CultureInfo.InstalledUICulture.DisplayName;
            StringBuilder stringBuilder = new StringBuilder(displayName.Length);
            for (int i = 0; i < displayName.Length; i++)
            {
                char c = displayName[i];
                if (c != '(' && c != ')' && c != ' ')
                {
                    stringBuilder.Append(displayName[i]);
                }
            }
            return stringBuilder.ToString();
        }
    }


    public AuthInfo()
    {
        this.LocaleInfo = new LocaleInfo
        {
            language = AuthInfo.SystemLanguage,
            timeZone = unchecked((int)TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.UtcNow).TotalHours)
        };
        this.InvalidateSession();
    }

    public void InvalidateSession()
    {
        this.SessionKey = Network.FIRST_PACKET_SESSION_KEY;
        this.HasSessionKey = false;
    }
}
