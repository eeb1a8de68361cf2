/*
 * Singleton with a pair wait time that is stored as the int 10 by default and read as a float.
 */
namespace Base
{
    public class ServerSettings : SingletonBehaviour<ServerSettings>
    {
        private int pairWaitTime = 10;

        public float PairWaitTime { get { return this.pairWaitTime; } }
    }
}
