// Stand-in for the Unity Analytics service (UnityEngine.Analytics). Sends nothing; logs the events.
namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName)
        {
            Debug.Log("Analytics event: " + customEventName);
        }
    }
}
