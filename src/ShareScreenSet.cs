/*
 * Renders the assigned camera into a temporary square render texture, sized Screen.width on both
 * sides, and copies it into an RGB texture; Inst is set in Awake so other scripts reach the last
 * awakened instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShareScreenSet : MonoBehaviour
{
    public Camera cam;
    public Text scoreText;

    public static ShareScreenSet Inst { get; private set; }
    // Use this for initialization
    void Awake()
    {
        Inst = this;
    }

    public Texture2D TakeScreenShot()
    {
        int resWidth = Screen.width;
        cam.rect = new Rect(0f, 0f, resWidth, resWidth);
        RenderTexture rt = new RenderTexture(resWidth, resWidth, 24);
        RenderTexture.active = rt;
        float currentFov = cam.fieldOfView;
        cam.targetTexture = rt;
        cam.Render();
        cam.targetTexture = null;
        cam.fieldOfView = currentFov;
        Texture2D screenShot = new Texture2D(resWidth, resWidth, TextureFormat.RGB24, false);
        // ReadPixels copies from RenderTexture.active, which was set to rt above.
        screenShot.ReadPixels(new Rect(0, 0, resWidth, resWidth), 0, 0, false);
        screenShot.Apply();
        Destroy(rt);
        return screenShot;
    }
}
