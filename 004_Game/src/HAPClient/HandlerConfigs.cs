/*
 * Stores new configs through Configs.Set only when the message's SHA-1 differs from the last one
 * received, but UpdateConfigs listeners run on every message.
 */
using System;

using Protocol;



namespace HAPClient
{
    [Handle(typeof(Protocol.Common.ConfigsUpdate))]
    internal class HandlerConfigs
    {
        /// <summary>
        /// Starts with an empty handler so it can be raised without a null check.
        /// </summary>
        public static event Action UpdateConfigs = () => { };



        private static string lastReceivedConfigsHash = string.Empty;

        [HandleMethod(HandleMethodAttribute.Parameter.Message)]
        private static void Handle(Protocol.Common.ConfigsUpdate message)
        {
            if (lastReceivedConfigsHash != message.AllConfigsSha1)
            {
                lastReceivedConfigsHash = message.AllConfigsSha1;
                Configs.Set(message);
            }


            UpdateConfigs();
        }
    }
}
