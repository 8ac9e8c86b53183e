// Stand-in for the Unity engine (UnityEngine): the Android Java bridge (AndroidJavaObject, AndroidJavaClass). There is no Java here: java.util.Locale's default locale answers getCountry with this machine's region (the current culture's, "" when it names none); any other call gives an empty answer (an empty object or string, else the default), so the caller carries on with nothing found.
using System.Globalization;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        /// <summary>The Java class of the object, as far as the stand-in knows it.</summary>
        readonly string className;

        internal AndroidJavaObject(string className = null) { this.className = className; }

        public T Call<T>(string methodName, params object[] args)
        {
            if (className == "java.util.Locale" && methodName == "getCountry" && typeof(T) == typeof(string))
            {
                CultureInfo culture = CultureInfo.CurrentCulture;
                return (T)(object)(culture.Name == "" || culture.IsNeutralCulture ? "" : new RegionInfo(culture.Name).TwoLetterISORegionName);
            }
            return Empty<T>(null);
        }

        internal static T Empty<T>(string className)
        {
            if (typeof(T) == typeof(string))
                return (T)(object)"";
            if (typeof(T) == typeof(AndroidJavaObject))
                return (T)(object)new AndroidJavaObject(className);
            return default;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        readonly string name;

        public AndroidJavaClass(string className) { name = className; }

        /// <summary>Locale.getDefault() gives a Locale; other calls an empty answer.</summary>
        public T CallStatic<T>(string methodName, params object[] args) =>
            Empty<T>(name == "java.util.Locale" && methodName == "getDefault" ? name : null);
    }
}
