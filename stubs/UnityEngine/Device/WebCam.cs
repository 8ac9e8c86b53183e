// Stand-in for the Unity engine (UnityEngine): the phone camera (WebCamTexture, WebCamDevice). One camera is listed. Its frames show what the host holds up before it (HoldUp): each line of the text as a row of opaque grey pixels, one UTF-8 byte a pixel (its grey level), in the middle of a blank frame; with nothing held up the frames are blank.
using System;
using System.Text;

namespace UnityEngine
{
    public struct WebCamDevice
    {
        public string name { get; internal set; }
    }

    /// <summary>A 640 x 480 feed of what is held up before the camera.</summary>
    public class WebCamTexture : Texture
    {
        static string heldUp;

        /// <summary>Holds this text up before the camera from now on (the start's input line `camera TEXT`, or a test); null or empty: nothing.</summary>
        public static void HoldUp(string text)
        {
            heldUp = string.IsNullOrEmpty(text) ? null : text;
        }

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

        /// <summary>A block of the frame taken now.</summary>
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Texture2D frame = new Texture2D(width, height, TextureFormat.RGBA32, false);
            string[] lines = heldUp == null ? new string[0] : heldUp.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                // The lines from the top down, around the middle row; those past the frame's edge are not seen.
                int row = height / 2 + lines.Length / 2 - i;
                if (row < 0 || row >= height)
                    continue;
                byte[] bytes = Encoding.UTF8.GetBytes(lines[i]);
                int length = Math.Min(bytes.Length, width);
                Color[] ink = new Color[length];
                for (int b = 0; b < length; b++)
                    ink[b] = new Color(bytes[b] / 255f, bytes[b] / 255f, bytes[b] / 255f, 1f);
                frame.SetPixels((width - length) / 2, row, length, 1, ink);
            }
            return frame.GetPixels(x, y, blockWidth, blockHeight);
        }
    }
}
