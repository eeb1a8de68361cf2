// Stand-in for the OpenIAB (OnePF) plugin's init options and their enums.
using System.Collections.Generic;

namespace OnePF
{
    public class Options
    {
        public bool checkInventory;
        public int checkInventoryTimeoutMs;
        public int discoveryTimeoutMs;
        public OptionsVerifyMode verifyMode;
        public string[] availableStoreNames;
        public string[] prefferedStoreNames;
        public Dictionary<string, string> storeKeys;
        public SearchStrategy storeSearchStrategy;
    }

    public enum OptionsVerifyMode
    {
        VERIFY_EVERYTHING,
        VERIFY_SKIP
    }

    public enum SearchStrategy
    {
        INSTALLER_THEN_BEST_FIT
    }
}
