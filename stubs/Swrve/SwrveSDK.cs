// Stand-in for the Swrve analytics SDK (SwrveUnity): SwrveSDK, which sends named events. Keeps and logs them instead.
using System.Collections.Generic;
using UnityEngine;

namespace SwrveUnity
{
    public class SwrveSDK
    {
        /// <summary>
        /// Every event sent, in order: its name and payload (the payload may be null).
        /// </summary>
        public readonly List<KeyValuePair<string, Dictionary<string, string>>> sentEvents = new List<KeyValuePair<string, Dictionary<string, string>>>();

        public void NamedEvent(string name, Dictionary<string, string> payload = null)
        {
            sentEvents.Add(new KeyValuePair<string, Dictionary<string, string>>(name, payload));
            string details = "";
            if (payload != null)
            {
                foreach (KeyValuePair<string, string> pair in payload)
                {
                    details += " " + pair.Key + "=" + pair.Value;
                }
            }
            Debug.Log("Swrve event: " + name + details);
        }
    }
}
