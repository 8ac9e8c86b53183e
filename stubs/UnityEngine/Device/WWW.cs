// Stand-in for the Unity engine (UnityEngine): WWW web requests. There is no network here: a POST to the text recognition service is answered by its stand-in (stubs/CloudVision); every other request ends on the next frame with an error and no content.

using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly int startFrame = Time.frameCount;

        /// <summary>The answer of a service stand-in, or null (no host reached).</summary>
        readonly string answer;

        public WWW(string url) { }

        /// <summary>A POST with these headers: answered when a stand-in serves the url.</summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            answer = CloudVision.TextDetection.Answer(url, postData);
        }

        /// <summary>Done from the frame after the request was made.</summary>
        public override bool keepWaiting => Time.frameCount == startFrame;

        public string error => keepWaiting || answer != null ? null : "Cannot resolve destination host";
        public string text => keepWaiting ? "" : answer ?? "";
        public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string>();

        public void Dispose() { }
    }
}
