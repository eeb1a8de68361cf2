/*
 * Sends log text to Unity's Debug log at three levels, both through static helpers and through
 * Protocol.ILogger, and renders objects as shortened JSON. Format calls string.Format only when
 * arguments are given, so a lone string containing braces is logged as it is. MessageToJson writes
 * enums by name and cuts every JSON string, property names included, to 30 characters plus an
 * ellipsis.
 */
using System.Text;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using UnityEngine;


namespace HAPClient
{
    internal class Logger : AbstractSingleton<Logger, Logger>, Protocol.ILogger
    {
        public static void Log(string format, params object[] args)
        {
            Debug.Log(Format(format, args));
        }

        public static void Warning(string format, params object[] args)
        {
            Debug.LogWarning(Format(format, args));
        }

        public static void Error(string format, params object[] args)
        {
            Debug.LogError(Format(format, args));
        }

        private static string Format(string format, object[] args)
        {
            return args == null || args.Length == 0 ? format : string.Format(format, args);
        }

        public static string MessageToJson(object message)
        {
            string messageJson = RemoveLongStrings(JsonConvert.SerializeObject(message, enumConverter));

            return messageJson;
        }

        /// <summary>
        /// Walks the JSON one character at a time and toggles inString at each quote not preceded
        /// by a backslash. Inside a string, characters are kept until 30 have been written, a
        /// backslash counting as one. "..." is added right after the 30th, and the rest is dropped
        /// until the closing quote. Example: a 40-character value becomes its first 30 characters
        /// followed by "...".
        /// </summary>
        private static string RemoveLongStrings(string message)
        {
            StringBuilder sb = new StringBuilder();
            bool inString = false;
            bool skipState = false;
            int countString = 0;

            foreach (char c in message)
            {
                // The closing quote is always kept and resets the counter for the next string.
                if (c == '"' && !skipState)
                {
                    inString = !inString;
                    countString = 0;
                    sb.Append(c);
                    continue;
                }

                switch (c)
                {
                    case '\\':
                        skipState = true;
                        if (!inString || countString < 30)
                        {
                            sb.Append(c);
                            if (inString && ++countString >= 30)
                            {
                                sb.Append("...");
                            }
                        }
                        break;
                    default:
                        skipState = false;
                        if (!inString || countString < 30)
                        {
                            sb.Append(c);
                            if (inString && ++countString >= 30)
                            {
                                sb.Append("...");
                            }
                        }
                        break;
                }
            }

            return sb.ToString();
        }

        void Protocol.ILogger.Log(string message)
        {
            // The text goes in as the argument to "{0}", so braces inside it are not read as
            // format placeholders.
            Logger.Log("{0}", message);
        }

        void Protocol.ILogger.Warning(string message)
        {
            Logger.Warning("{0}", message);
        }

        void Protocol.ILogger.Error(string message)
        {
            Logger.Error("{0}", message);
        }

        /// <summary>
        /// Writes enum values by their declared names, without camel-casing.
        /// </summary>
        private static readonly StringEnumConverter enumConverter = new StringEnumConverter { CamelCaseText = false };
    }
}
