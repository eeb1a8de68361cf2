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
        }

        protected void Warning(string format, params object[] args)
        {
        }

        protected void Error(string format, params object[] args)
        {
        }

        void Protocol.ILogger.Log(string message)
        {
        }

        void Protocol.ILogger.Warning(string message)
        {
        }

        void Protocol.ILogger.Error(string message)
        {
        }
    }
}
