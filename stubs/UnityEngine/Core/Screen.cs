// Stand-in for Unity's Screen, SleepTimeout, SystemInfo and DeviceType (UnityEngine): a 1280x720 handheld screen and this machine's description.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get { return 1280; } }

        public static int height { get { return 720; } }

        public static bool fullScreen { get; set; } = true;

        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public enum DeviceType
    {
        Unknown = 0,
        Handheld = 1,
        Console = 2,
        Desktop = 3
    }

    public static class SystemInfo
    {
        private static string s_DeviceUniqueIdentifier;

        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }

        public static DeviceType deviceType { get { return DeviceType.Handheld; } }

        public static string deviceModel { get { return "Stand-in device"; } }

        public static string graphicsDeviceName { get { return "Null Device"; } }

        // A hash of the machine id (or the machine name), so it stays the same on this machine.
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_DeviceUniqueIdentifier == null)
                {
                    string seed = Environment.MachineName;
                    foreach (string file in new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" })
                    {
                        if (File.Exists(file))
                        {
                            seed = File.ReadAllText(file).Trim();
                            break;
                        }
                    }
                    byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(seed));
                    var sb = new StringBuilder();
                    foreach (byte b in hash) sb.Append(b.ToString("x2"));
                    s_DeviceUniqueIdentifier = sb.ToString();
                }
                return s_DeviceUniqueIdentifier;
            }
        }

        public static bool SupportsRenderTextureFormat(RenderTextureFormat format) { return true; }
    }
}
