// Stand-in for OpenIAB's (OnePF) init options.
using System.Collections.Generic;

namespace OnePF
{
    public enum OptionsVerifyMode
    {
        VERIFY_EVERYTHING,
        VERIFY_SKIP,
        VERIFY_ONLY_KNOWN
    }

    public enum SearchStrategy
    {
        INSTALLER,
        BEST_FIT,
        INSTALLER_THEN_BEST_FIT
    }

    public class Options
    {
        public OptionsVerifyMode verifyMode = OptionsVerifyMode.VERIFY_EVERYTHING;
        public string[] prefferedStoreNames = new string[0];
        public string[] availableStoreNames = new string[0];
        public Dictionary<string, string> storeKeys = new Dictionary<string, string>();
        public SearchStrategy storeSearchStrategy = SearchStrategy.INSTALLER;
    }
}
