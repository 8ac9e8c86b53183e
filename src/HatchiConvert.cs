using System.Globalization;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Positions as text in save data and events. Every form is a JSON object with "x", "y" (and "z")
/// members, the same shape as a serialized Vector3, so a position sent in an event reads back
/// with the same parser.
/// </summary>
public static class HatchiConvert
{
    /// <summary>
    /// A grid cell as a Vector3 (x, y, 0), for events that carry positions as Vector3 JSON.
    /// </summary>
    public static Vector3 ToVector3(Vector2Int _gridPos)
    {
        return new Vector3(_gridPos.x, _gridPos.y, 0f);
    }

    /// <summary>
    /// e.g. {"x":1.50000,"y":0.00000,"z":-2.25000} with 5 decimals.
    /// </summary>
    public static string Vector3ToString(Vector3 _vector, int _decimals)
    {
        string format = "F" + Mathf.Max(0, _decimals);
        return "{\"x\":" + _vector.x.ToString(format, CultureInfo.InvariantCulture) +
            ",\"y\":" + _vector.y.ToString(format, CultureInfo.InvariantCulture) +
            ",\"z\":" + _vector.z.ToString(format, CultureInfo.InvariantCulture) + "}";
    }

    /// <summary>
    /// e.g. {"x":3,"y":7}.
    /// </summary>
    public static string Vector2IntToString(Vector2Int _vector)
    {
        return "{\"x\":" + _vector.x.ToString(CultureInfo.InvariantCulture) +
            ",\"y\":" + _vector.y.ToString(CultureInfo.InvariantCulture) + "}";
    }

    /// <summary>
    /// Reads the x, y and z members; a missing member reads as 0.
    /// </summary>
    public static Vector3 StringToVector3(string _text)
    {
        JObject obj = JObject.Parse(_text);
        return new Vector3(ReadFloat(obj, "x"), ReadFloat(obj, "y"), ReadFloat(obj, "z"));
    }

    /// <summary>
    /// Reads the x and y members, rounded to whole cells (so the Vector3 form of ToVector3 reads
    /// back too).
    /// </summary>
    public static Vector2Int StringToVector2Int(string _text)
    {
        JObject obj = JObject.Parse(_text);
        return new Vector2Int(Mathf.RoundToInt(ReadFloat(obj, "x")), Mathf.RoundToInt(ReadFloat(obj, "y")));
    }

    static float ReadFloat(JObject _obj, string _key)
    {
        JToken token = _obj[_key];
        return token != null ? token.Value<float>() : 0f;
    }
}
