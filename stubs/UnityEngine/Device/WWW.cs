// Stand-in for the Unity engine (UnityEngine): WWW web requests. There is no network here: every request ends on the next frame with an error and no content.

using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly int startFrame = Time.frameCount;

        public WWW(string url) { }

        /// <summary>A POST with these headers; nothing is sent.</summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers) { }

        /// <summary>Done from the frame after the request was made.</summary>
        public override bool keepWaiting => Time.frameCount == startFrame;

        public string error => keepWaiting ? null : "Cannot resolve destination host";
        public string text => "";
        public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string>();

        public void Dispose() { }
    }
}
