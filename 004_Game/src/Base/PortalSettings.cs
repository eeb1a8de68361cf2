/*
 * Singleton holding a portal cost, which is 15 unless the loaded data sets it.
 */
namespace Base
{
    public class PortalSettings : SingletonBehaviour<PortalSettings>
    {
        private int cost = 15;
        public int Cost { get { return this.cost; } }
    }
}
