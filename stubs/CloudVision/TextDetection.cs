// Stand-in for the Google Cloud Vision web service's text detection (POST images:annotate), answered in-process
// for the engine stand-in's WWW. It reads each request's image (base64 PNG/JPEG content) as the camera stand-in
// draws text (UnityEngine.WebCamTexture: a line of text is a row of opaque pixels, one UTF-8 byte a pixel, its
// grey level) and answers in the service's response form: the whole text as the first annotation, then one
// annotation a word, each with its bounding polygon; an image with no text gets an empty response.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace CloudVision
{
    public static class TextDetection
    {
        /// <summary>The service's address, without the API key query.</summary>
        public const string Url = "https://vision.googleapis.com/v1/images:annotate";

        /// <summary>The service's answer to a POST to _url, or null when _url is not the service's.</summary>
        internal static string Answer(string _url, byte[] _body)
        {
            if (_url == null || !_url.StartsWith(Url + "?"))
            {
                return null;
            }
            JObject request = JObject.Parse(Encoding.UTF8.GetString(_body));
            JArray responses = new JArray();
            foreach (JToken imageRequest in request["requests"] ?? new JArray())
            {
                Texture2D image = new Texture2D(1, 1, TextureFormat.RGBA32, false);
                image.LoadImage(Convert.FromBase64String((string)imageRequest["image"]?["content"] ?? string.Empty));
                responses.Add(Annotate(image));
            }
            return new JObject { ["responses"] = responses }.ToString(Formatting.None);
        }

        /// <summary>One word (or the whole text) found: its text, and its box as the top-left, top-right, bottom-right and bottom-left corners.</summary>
        static JObject Annotation(string _text, int _left, int _top, int _right, int _bottom)
        {
            JArray vertices = new JArray(
                new JObject { ["x"] = _left, ["y"] = _top }, new JObject { ["x"] = _right, ["y"] = _top },
                new JObject { ["x"] = _right, ["y"] = _bottom }, new JObject { ["x"] = _left, ["y"] = _bottom });
            return new JObject { ["description"] = _text, ["boundingPoly"] = new JObject { ["vertices"] = vertices } };
        }

        /// <summary>The text of the image's rows of ink, from the top down (image y counts from the top).</summary>
        static JObject Annotate(Texture2D _image)
        {
            List<string> lines = new List<string>();
            List<JObject> words = new List<JObject>();
            int left = int.MaxValue, right = -1, top = -1, bottom = -1;
            Color[] pixels = _image.GetPixels();
            for (int row = _image.height - 1; row >= 0; row--)
            {
                int y = _image.height - 1 - row;
                int[] ink = Enumerable.Range(0, _image.width).Where(x => pixels[row * _image.width + x].a >= 1f).ToArray();
                if (ink.Length == 0)
                {
                    continue;
                }
                byte[] bytes = ink.Select(x => (byte)Math.Round(pixels[row * _image.width + x].r * 255f)).ToArray();
                string line = Encoding.UTF8.GetString(bytes);
                lines.Add(line);
                left = Math.Min(left, ink[0]);
                right = Math.Max(right, ink[ink.Length - 1] + 1);
                top = top < 0 ? y : top;
                bottom = y + 1;

                // The words of the line: runs of bytes between spaces.
                for (int start = 0; start < bytes.Length;)
                {
                    int end = Array.IndexOf(bytes, (byte)' ', start);
                    end = end < 0 ? bytes.Length : end;
                    if (end > start)
                    {
                        words.Add(Annotation(Encoding.UTF8.GetString(bytes, start, end - start), ink[start], y, ink[end - 1] + 1, y + 1));
                    }
                    start = end + 1;
                }
            }
            if (lines.Count == 0)
            {
                return new JObject();
            }
            JArray annotations = new JArray(Annotation(string.Join("\n", lines) + "\n", left, top, right, bottom));
            foreach (JObject word in words)
            {
                annotations.Add(word);
            }
            return new JObject
            {
                ["textAnnotations"] = annotations,
                ["fullTextAnnotation"] = new JObject { ["text"] = string.Join("\n", lines) + "\n" },
            };
        }
    }
}
