// Stand-in for the Helpshift support SDK: HelpshiftSdk. Opens nothing; logs the help page that would open.
using System.Collections.Generic;
using UnityEngine;

namespace Helpshift
{
    public class HelpshiftSdk
    {
        static HelpshiftSdk instance;

        HelpshiftSdk()
        {
        }

        public static HelpshiftSdk getInstance()
        {
            if (instance == null)
            {
                instance = new HelpshiftSdk();
            }
            return instance;
        }

        /// <summary>
        /// Only logs; the real SDK sets itself up with the API key, domain, app id and config, all
        /// of which are ignored here.
        /// </summary>
        public void install(string apiKey, string domainName, string appId, Dictionary<string, object> config)
        {
            Debug.Log("Helpshift: installed for " + domainName);
        }

        public void showFAQs(Dictionary<string, object> configMap)
        {
            Debug.Log("Helpshift: would open the FAQ list");
        }

        public void showSingleFAQ(string publishId, Dictionary<string, object> configMap)
        {
            Debug.Log("Helpshift: would open the FAQ " + publishId);
        }
    }
}
