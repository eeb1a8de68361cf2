/*
 * Stores pairWaitTime as an int, default 10, and returns it widened to float.
 */
using Game.Common;

namespace Game.Settings
{
    public class ServerSettings : SingletonBehaviour<ServerSettings>
    {
        private int pairWaitTime = 10;

        public float PairWaitTime
        {
            get
            {
                return pairWaitTime;
            }
        }
    }
}
