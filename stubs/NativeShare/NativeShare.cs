// Stand-in for the NativeShare device plugin (the share sheet). Opens nothing; logs what would be shared.
using UnityEngine;

public static class NativeShare
{
    public static void Share(string body, string filePath, string url, string subject, string mimeType, bool chooser, string chooserText)
    {
        Debug.Log("Share sheet: \"" + body + "\" with " + filePath + " (" + mimeType + ")");
    }
}
