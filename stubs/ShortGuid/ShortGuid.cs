// Stand-in for CSharpVitamins.ShortGuid: a GUID written as 22 URL-safe base64 characters.
using System;

namespace CSharpVitamins
{
    /// <summary>
    /// ToString is not overridden here, so it gives the type name; the library's ShortGuid returns
    /// the 22-character text.
    /// </summary>
    public struct ShortGuid
    {
        readonly string value;

        ShortGuid(string value)
        {
            this.value = value;
        }

        public static ShortGuid NewGuid()
        {
            string encoded = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
            return new ShortGuid(encoded.Replace('/', '_').Replace('+', '-').Substring(0, 22));
        }

        public static implicit operator string(ShortGuid guid)
        {
            return guid.value;
        }
    }
}
