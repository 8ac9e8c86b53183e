// Stand-in for the PlayFab client SDK: the settings the scripts set. Nothing is sent anywhere.
namespace PlayFab
{
    public static class PlayFabSettings
    {
        public static string TitleId;
    }
}
