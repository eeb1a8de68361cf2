/*
 * Base MonoBehaviour for components that log through the shared Logger, prefixing every message
 * with the runtime class name. Its explicit Protocol.ILogger methods pass the raw message as the
 * single argument to a "{0}" format, so the message text is never used as the format string.
 */
using UnityEngine;

using Protocol;

namespace HAPClient
{
    public abstract class ClientLog : MonoBehaviour, Protocol.ILogger
    {
        protected ClientLog()
        {
        }

        protected void Log(string format, params object[] args)
        {
            Logger.Log(GetType().Name + ": " + format, args);
        }

        protected void Warning(string format, params object[] args)
        {
            Logger.Warning(GetType().Name + ": " + format, args);
        }

        protected void Error(string format, params object[] args)
        {
            Logger.Error(GetType().Name + ": " + format, args);
        }

        void Protocol.ILogger.Log(string message)
        {
            Log("{0}", message);
        }

        void Protocol.ILogger.Warning(string message)
        {
            Warning("{0}", message);
        }

        void Protocol.ILogger.Error(string message)
        {
            Error("{0}", message);
        }
    }
}
