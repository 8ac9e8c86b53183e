// Stand-in for the Swrve analytics SDK (SwrveUnity): SwrveComponent, the scene object that holds the SDK. Sends nothing.
using UnityEngine;

namespace SwrveUnity
{
    public class SwrveComponent : MonoBehaviour
    {
        static SwrveComponent instance;

        public SwrveSDK SDK = new SwrveSDK();

        /// <summary>
        /// The live component; if none exists, one is created on a new GameObject.
        /// </summary>
        public static SwrveComponent Instance
        {
            get
            {
                if (instance == null)
                {
                    SwrveComponent[] found = FindObjectsOfType<SwrveComponent>();
                    instance = found.Length > 0 ? found[0] : new GameObject("SwrveComponent").AddComponent<SwrveComponent>();
                }
                return instance;
            }
        }

        public void Init(int appId, string apiKey, SwrveConfig config)
        {
            Debug.Log("Swrve: started for app " + appId);
        }
    }
}
