using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using PlayFab.ClientModels;
using UnityEngine;

/// <summary>
/// Small helpers shared by the game's scripts. The extension forms live here, in the global
/// namespace, so that files without "using MeldaRia" can call them on Transforms too.
/// </summary>
public static class HatchiUtils
{
    /// <summary>
    /// A new dictionary with every entry of _first, then every entry of _second; on a shared key
    /// _second's value wins. Either may be null.
    /// </summary>
    public static Dictionary<string, T> MergeDictionaries<T>(Dictionary<string, T> _first, Dictionary<string, T> _second)
    {
        Dictionary<string, T> merged = _first != null ? new Dictionary<string, T>(_first) : new Dictionary<string, T>();
        if (_second != null)
        {
            foreach (KeyValuePair<string, T> pair in _second)
            {
                merged[pair.Key] = pair.Value;
            }
        }
        return merged;
    }

    /// <summary>
    /// The CloudScript function's result read as T (through its JSON), or default(T) when it is
    /// missing or does not fit T.
    /// </summary>
    public static T GetResultAs<T>(ExecuteCloudScriptResult _result)
    {
        if (_result == null || _result.FunctionResult == null)
        {
            return default(T);
        }
        if (_result.FunctionResult is T)
        {
            return (T)_result.FunctionResult;
        }
        try
        {
            string json = _result.FunctionResult as string ?? JsonConvert.SerializeObject(_result.FunctionResult);
            return JsonConvert.DeserializeObject<T>(json);
        }
        catch (JsonException e)
        {
            Debug.LogError("Could not read a CloudScript result as " + typeof(T).Name + ": " + e.Message);
            return default(T);
        }
    }

    /// <summary>
    /// MD5 of the UTF-8 text, as 32 lower-case hex digits.
    /// </summary>
    public static string Md5Sum(string _text)
    {
        byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(_text ?? string.Empty));
        StringBuilder sb = new StringBuilder(hash.Length * 2);
        for (int i = 0; i < hash.Length; i++)
        {
            sb.Append(hash[i].ToString("x2"));
        }
        return sb.ToString();
    }

    /// <summary>
    /// Zeroes the lowest _digits decimal digits, e.g. (1234, 2) gives 1200; 0 digits keeps the
    /// value.
    /// </summary>
    public static int ZeroOutInt(int _value, int _digits)
    {
        int factor = 1;
        for (int i = 0; i < _digits; i++)
        {
            factor *= 10;
        }
        return _value - _value % factor;
    }

    /// <summary>
    /// A duration in its two largest units: "1d 4h", "3h 20m", "5m 7s" or "42s".
    /// </summary>
    public static string ToStringDynamic(TimeSpan _span)
    {
        if (_span < TimeSpan.Zero)
        {
            _span = TimeSpan.Zero;
        }
        if (_span.Days > 0)
        {
            return _span.Days + "d " + _span.Hours + "h";
        }
        if (_span.Hours > 0)
        {
            return _span.Hours + "h " + _span.Minutes + "m";
        }
        if (_span.Minutes > 0)
        {
            return _span.Minutes + "m " + _span.Seconds + "s";
        }
        return _span.Seconds + "s";
    }

    /// <summary>
    /// The first T on the object itself, else on the nearest parent that has one; T may be an
    /// interface.
    /// </summary>
    public static T GetComponentInSelfOrParent<T>(GameObject _object) where T : class
    {
        Transform current = _object != null ? _object.transform : null;
        while (current != null)
        {
            T found = current.GetComponent<T>();
            if (found != null && !found.Equals(null))
            {
                return found;
            }
            current = current.parent;
        }
        return null;
    }

    /// <summary>
    /// Puts the object and all its descendants on the layer.
    /// </summary>
    public static void ChangeLayersRecursively(this GameObject _object, int _layer)
    {
        MeldaRia.Transforms.SetLayerRecursively(_object.transform, _layer);
    }

    /// <summary>
    /// Puts the object and all its descendants on the named layer (see LayerMask.NameToLayer).
    /// </summary>
    public static void SetLayerRecursive(this GameObject _object, string _layerName)
    {
        MeldaRia.Transforms.SetLayerRecursively(_object.transform, LayerMask.NameToLayer(_layerName));
    }

    public static bool IsValidIndex<T>(this T[] _array, int _index)
    {
        return _array != null && _index >= 0 && _index < _array.Length;
    }

    public static void ParentAndResetTransform(this Transform _transform, Transform _parent)
    {
        MeldaRia.Transforms.ParentAndResetTransform(_transform, _parent);
    }

    public static void ResetTransform(this Transform _transform)
    {
        MeldaRia.Transforms.ResetTransform(_transform);
    }

    public static void RemoveAllChildren(this Transform _transform)
    {
        MeldaRia.Transforms.RemoveAllChildren(_transform);
    }
}
