// Stand-in for the Unity engine (UnityEngine): the phone camera (WebCamTexture, WebCamDevice). One camera is listed; its frames are blank.

namespace UnityEngine
{
    public struct WebCamDevice
    {
        public string name { get; internal set; }
    }

    /// <summary>A 640 x 480 feed of blank (transparent black) frames.</summary>
    public class WebCamTexture : Texture
    {
        public static WebCamDevice[] devices => new[] { new WebCamDevice { name = "Camera" } };

        public WebCamTexture(string deviceName)
        {
            width = 640;
            height = 480;
        }

        public bool isPlaying { get; private set; }
        public bool videoVerticallyMirrored => false;

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight) => new Color[blockWidth * blockHeight];
    }
}
