/*
 * Captures a square camera shot, writes it as a PNG under the persistent data path and opens the
 * native share sheet with a text plus a store link; the same capture steps can also run from a
 * permission callback.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Analytics;
using System.Collections.Generic;
using System.IO;

public class ShareScreenButton : MonoBehaviour
{
    [TextArea]
    public string screenshotText;
    public string appStoreId;

    string screenShotPath;
    string text;

    string screenshotName = "screenshot.png";

    public void ShareScreenshot()
    {

        screenShotPath = Application.persistentDataPath + "/" + screenshotName;
        // Fills a {0} placeholder in screenshotText with 0.
        text = string.Format(screenshotText, 0);
        text += " " + "http://play.google.com/store/apps/details?id=" + Application.identifier;

        // The old file is removed first so DelayedShare cannot pick up a stale image.
        if (File.Exists(screenShotPath))
            File.Delete(screenShotPath);

        byte[] bytes = ShareScreenSet.Inst.TakeScreenShot().EncodeToPNG();

        File.WriteAllBytes(screenShotPath, bytes);
        StartCoroutine(DelayedShare(screenShotPath,text));
        Analytics.CustomEvent("ShareButton_Pressed_Success");
    }
    private void PermissionCallback(string permissionWasGranted)
    {
        Debug.Log("Callback.permissionWasGranted = " + permissionWasGranted);
        // The permission result arrives as a string, and only the exact text true counts as
        // granted.
        if (permissionWasGranted == "true")
        {
            if (File.Exists(screenShotPath))
                File.Delete(screenShotPath);

            byte[] bytes = ShareScreenSet.Inst.TakeScreenShot().EncodeToPNG();

            File.WriteAllBytes(screenShotPath, bytes);
            StartCoroutine(DelayedShare(screenShotPath,text));
            Analytics.CustomEvent("ShareButton_Pressed_Success");
        }
        else
        {
            Analytics.CustomEvent("ShareButton_Pressed_Permission_Fail");
        }
    }

    IEnumerator DelayedShare(string screenShotPath,string text)
    {
        // Polls every 0.05 real seconds, unaffected by timeScale, until the file is present.
        while (!File.Exists(screenShotPath))
            yield return new WaitForSecondsRealtime(0.05f);

        NativeShare.Share(text, screenShotPath, string.Empty,string.Empty,"image/png",true,string.Empty);
    }
}
