/*
 * Build settings and device facts the client reads in many places: the client version sent to the
 * servers, the developer-menu and debug switches of the build (both off in the shipped build), the
 * platform and device names, the store link, and the key transform SecureInt applies to its tokens.
 */
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class Constants
{
    public static class BUILD_CONFIG
    {
        /// <summary>
        /// Full build number; OldClientBlocker compares its first three numbers with the server's.
        /// </summary>
        public static readonly string ClientVersionFull = "1.0.0.0";

        public static readonly global::Version ClientVersion = new global::Version(ClientVersionFull);

        /// <summary>
        /// Starts the debug console and the cheats menu (DebugConsole.Initialize).
        /// </summary>
        public static readonly bool UseDeveloperMenu = false;

        public static readonly bool UseGlobalDebugMode = false;
    }

    public static class LayersInt
    {
        // Unity's built-in "UI" layer.
        public const int UI = 5;
    }

    public const string PlatformName = "Android";

    public const string AppLinkInStore = "https://store.example/app";

    public static string DeviceName
    {
        get { return SystemInfo.deviceModel; }
    }

    public static bool IsPowerfulDevice
    {
        get { return System.Environment.ProcessorCount >= 4; }
    }

    /// <summary>
    /// Turns a string into a short digest of the letters a-p (8 letters), the same for the same input.
    /// Holding no digit or sign, it can be inserted into a number's text and found again there.
    /// </summary>
    public static string StringCompress(string text)
    {
        byte[] hash;
        using (var md5 = MD5.Create())
        {
            hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
        }

        var result = new StringBuilder(8);
        for (int i = 0; i < 4; i++)
        {
            result.Append((char)('a' + (hash[i] >> 4)));
            result.Append((char)('a' + (hash[i] & 15)));
        }
        return result.ToString();
    }
}
