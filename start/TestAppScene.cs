using UnityEngine;
using UnityEngine.UI;
using static BaseScene;

/// <summary>
/// The code-test app's scene, an app of its own (`-- testapp`): GameMaster with its managers and
/// the canvas with its screens, as in the Base scene but with no title screen, and on the canvas
/// the app (UI_TestApp) with its camera scanner, results screen, spinner and message popup. The
/// app signs in when it starts.
/// </summary>
public static class TestAppScene
{
    internal static void Build()
    {
        Managers();

        GameObject app = Child("TestApp", Canvas(false));
        UI_TestApp testApp = app.AddComponent<UI_TestApp>();
        GameObject blocker = Child("SpinningBlocker", app.transform, false);
        GameObject message = Child("MessagePopup", app.transform, false);
        GameObject scannerGo = Child("Scanner", app.transform);
        GameObject resultsGo = Child("Results", app.transform, false);
        Set(testApp, "spinningBlocker", blocker);
        Set(testApp, "enableOnStartup", new[] { scannerGo });
        Set(testApp, "disableOnStartup", new[] { resultsGo, message });
        Set(testApp, "messagePopup", message);
        Set(testApp, "messageBodyText", Child("Body", message.transform).AddComponent<Text>());
        Set(testApp, "popupShowOnError", new[] { Child("ErrorOnly", message.transform) });

        UI_TestAppScanResults results = resultsGo.AddComponent<UI_TestAppScanResults>();
        Set(results, "testApp", testApp);
        Set(results, "enableWhenRegularCode", new[] { Child("Regular", resultsGo.transform) });
        Set(results, "enableWhenFriendCode", new[] { Child("Friend", resultsGo.transform) });
        foreach (string text in new[] { "scannedCodeText", "toyNameText", "rewardsText", "friendText" })
            Set(results, text, Child(text, resultsGo.transform).AddComponent<Text>());

        UI_TestAppCodeScanning scanner = scannerGo.AddComponent<UI_TestAppCodeScanning>();
        Set(scanner, "testApp", testApp);
        Set(scanner, "testAppScanResults", results);
        Set(scanner, "spinningBlocker", blocker);
        Set(scanner, "enableWhenRegularCode", new[] { Child("Regular", scannerGo.transform) });
        Set(scanner, "enableWhenFriendCode", new[] { Child("Friend", scannerGo.transform) });
        Set(scanner, "camTexture", CameraView(scannerGo.transform));
    }
}
