/*
 * Shared PlayFab types: an error callback delegate, a transport plugin contract that holds an auth
 * key and entity token, and enums for exception codes, log levels, plugin contracts and web
 * request backends.
 */
using System;

namespace PlayFab
{
    public delegate void ErrorCallback(PlayFabError error);

    public interface IPlayFabTransportPlugin : ITransportPlugin, IPlayFabPlugin
    {
        string AuthKey { get; set; }
        string EntityToken { get; set; }
    }

    public enum PlayFabExceptionCode
    {
        DeveloperKeyNotSet = 0,
        EntityTokenNotSet = 1,
        NotLoggedIn = 2,
        TitleNotSet = 3,
    }

    /// <summary>
    /// Each level is a single bit, so levels combine with OR; All = 15 is Debug, Info, Warning and
    /// Error together.
    /// </summary>
    [Flags]
    public enum PlayFabLogLevel
    {
        None = 0,
        Debug = 1,
        Info = 2,
        Warning = 4,
        Error = 8,
        All = 15,
    }

    public enum PluginContract
    {
        PlayFab_Serializer = 0,
        PlayFab_Transport = 1,
    }

    public enum WebRequestType
    {
        UnityWww = 0,
        HttpWebRequest = 1,
        UnityWebRequest = 2,
        CustomHttp = 3,
    }
}
