/*
 * Wraps the PlayFab client API for the game. It logs in with stored world credentials, keeps local
 * copies of user data, statistics and the player profile, and sends most game actions to named
 * CloudScript handlers. Nearly every action builds its request through
 * MakeHatchiCloudScriptRequest, which stamps the revision chosen by GetCloudScriptVersion. It then
 * runs it through ExecuteHatchiCloudScript, which can first flush buffered events with
 * PushAllEvents and then fans the outcome out to arrays of success or failure callbacks. Failures
 * from the transport, from a script exception or from an error object in a handler's returned JSON
 * all become HatchiPlayFabError. Until GetCloudScriptVersion succeeds, requests carry revision 0
 * and the enum's default revision option.
 */
using Newtonsoft.Json;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Holds login state, local caches and the event buffer as instance fields. Several static members
/// (DataVersion, LoginTime, AddEvent) reach the live instance through GameMaster.PlayFabManager, so
/// they fail until GameMaster holds that instance.
/// </summary>
public class PlayFabManager : MonoBehaviour
{
    /// <summary>
    /// Read only by PushAllEventsFailed: when true, a failed event sync shows no error and does not
    /// send the player back to the menu.
    /// </summary>
    public bool IgnoreMaintenence;

    /// <summary>
    /// Sent as "dataVersion" to most handlers and used as a key suffix for versioned lookups; with
    /// "0.0", key "Shop" is looked up first as "Shop_0.0" and then as "Shop".
    /// </summary>
    [SerializeField]
    private string dataVersion = "0.0";
    /// <summary>
    /// Read only through TryGetTitleDataValue, which backs the versioned title data lookups.
    /// </summary>
    private Dictionary<string, string> titleData = new Dictionary<string, string>();

    /// <summary>
    /// Local mirror of the player's writable and read-only user data by record key.
    /// PullInitialDataComplete rebuilds it; UpdatePlayerData, RefreshPlayerDataKeys and
    /// LocallySetPlayerDataByVersion patch single keys.
    /// </summary>
    private Dictionary<string, string> userData = new Dictionary<string, string>();
    /// <summary>
    /// Rebuilt on every PullInitialDataComplete. PlayerStatistics hands out this same list
    /// instance, so holders see each rebuild and any change they make alters the cache.
    /// </summary>
    private List<StatisticModel> statistics = new List<StatisticModel>();
    public List<StatisticModel> PlayerStatistics
    {
        get
        {
            return statistics;
        }
    }

    /// <summary>
    /// Null until PullInitialDataComplete copies the profile from the combined info.
    /// </summary>
    PlayerProfileModel playerProfile;
    public PlayerProfileModel PlayerProfile
    {
        get
        {
            return playerProfile;
        }
    }

    /// <summary>
    /// Static shortcut to the live instance's serialized dataVersion.
    /// </summary>
    public static string DataVersion { get { return GameMaster.PlayFabManager.dataVersion; } }
    public static string LastErrorReport { get; private set; }

    /// <summary>
    /// Shared by all instances; every log line from this class goes through it with the "[PLAYFAB]"
    /// prefix.
    /// </summary>
    private static DebugLogging logger = new DebugLogging(DebugLogging.DebugTypes.None, "[PLAYFAB]");

    /// <summary>
    /// Name of the CloudScript function in flight, or empty when none. It is set just before a
    /// request goes out and cleared on every completion path. A new call made while it is set only
    /// logs a warning and still sends, so it tracks the latest request, not a queue.
    /// </summary>
    string syncingFunction = string.Empty;
    /// <summary>
    /// Copied into PlayFabSettings.TitleId by Init; every PlayFab client call is addressed with
    /// that setting.
    /// </summary>
    string titleId = "YOUR_TITLE_ID";

    /// <summary>
    /// Set only in PullInitialDataComplete; default DateTime until initial data has been pulled,
    /// which makes the elapsed values below huge.
    /// </summary>
    public static DateTime ServerStartTime { get; private set; }
    /// <summary>
    /// Reads the device's UTC clock; no server offset is applied here.
    /// </summary>
    public static DateTime ServerNowTime { get { return DateTime.UtcNow; } }
    public static DateTime ServerLastSessionTime { get; private set; }

    /// <summary>
    /// Elapsed values are now minus ServerStartTime. If the start was 10:00:00 and now is 10:01:30,
    /// ServerElapsedSeconds is 90.
    /// </summary>
    public static TimeSpan ServerElapsedTime { get { return ServerNowTime - ServerStartTime; } }
    /// <summary>
    /// Seconds since EpochTime (1970-01-01 UTC) as a double, fractional part included; the
    /// millisecond variant is the same span in milliseconds.
    /// </summary>
    public static double ServerNowSeconds { get { return (System.DateTime.UtcNow - EpochTime).TotalSeconds; } }
    public static double ServerElapsedSeconds { get { return (ServerNowTime - ServerStartTime).TotalSeconds; } }
    public static double ServerNowMiliseconds { get { return (System.DateTime.UtcNow - EpochTime).TotalMilliseconds; } }
    public static double ServerElapsedMiliseconds { get { return (ServerNowTime - ServerStartTime).TotalMilliseconds; } }

    /// <summary>
    /// Loads the cached account first so LoginDetails and the title screen list are ready, then
    /// sets the title id that every later PlayFab request needs; call it before any other request.
    /// </summary>
    public void Init()
    {
        RefreshCachedAccounts();
        PlayFabSettings.TitleId = titleId;
    }

    /// <summary>
    /// Writes the pairs to the player's PlayFab user data. Only after the server accepts them are
    /// the same pairs copied into userData, overwriting or adding keys. On failure the local cache
    /// is left as it was. Both callbacks are optional.
    /// </summary>
    public void UpdatePlayerData(Dictionary<string, string> _data, Action _complete = null, Action<HatchiPlayFabError> _failed = null)
    {
        PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest()
        {
            Data = _data
        }, (UpdateUserDataResult _result) =>
        {
            foreach (KeyValuePair<string, string> pair in _data)
            {
                userData[pair.Key] = pair.Value;
            }
            _complete?.Invoke();
        }, (PlayFabError _error) =>
        {
            _failed?.Invoke(GenerateHatchiPlayFabError(_error));
        });
    }

    /// <summary>
    /// Asks the CheckInitialVersion handler which revision to use for this dataVersion. The request
    /// still carries the old revision, which is 0 on first run. GetCloudScriptVersionSuccess sits
    /// before the caller's callback in the array, so the caller already sees the new revision
    /// applied.
    /// </summary>
    public void GetCloudScriptVersion(Action<CheckInitialVersion> _success, Action<HatchiPlayFabError> _failed)
    {
        //Calls the cloudscript function to get the cloudscript version
        ExecuteCloudScriptRequest request = MakeHatchiCloudScriptRequest(
            "CheckInitialVersion",
            new Dictionary<string, string>
            {
                {"dataVersion", dataVersion}
            });
        ExecuteHatchiCloudScript<CheckInitialVersion>(request, new Action<CheckInitialVersion>[] { GetCloudScriptVersionSuccess, _success }, _failed);
    }

    /// <summary>
    /// A null version selects the inspector's fallback option with revision 0. A returned version
    /// pins later requests to that exact revision: version 7 gives Specific with SpecificRevision 7
    /// on every request built afterwards.
    /// </summary>
    void GetCloudScriptVersionSuccess(CheckInitialVersion _result)
    {
        if (_result.version == null)
        {
            DefaultCloudScriptRevisionOption = cloudScriptFallbackRevision;
            CloudScriptVersion = 0;
        }
        else
        {
            DefaultCloudScriptRevisionOption = CloudScriptRevisionOption.Specific;
            CloudScriptVersion = _result.version.Value;
        }
    }

    /// <summary>
    /// Captures the send time before the request so PullInitialDataComplete can compare it with the
    /// server's clock. The internal completion runs before the caller's _success, so the caches are
    /// filled when the caller is told.
    /// </summary>
    public void PullInitialData(Action<PullInitialDataResult> _success, Action<HatchiPlayFabError> _failed)
    {
        DateTime requestTime = DateTime.UtcNow;

        //Calls the cloudscript function to get initial data
        ExecuteCloudScriptRequest request = MakeHatchiCloudScriptRequest(
            "PullInitialDataHandler",
            new Dictionary<string, string>
            {
                {"dataVersion", dataVersion}
            });
        ExecuteHatchiCloudScript<PullInitialDataResult>(request,
            new Action<PullInitialDataResult>[] { (PullInitialDataResult _result) => PullInitialDataComplete(_result, requestTime), _success },
            _failed);
    }

    /// <summary>
    /// Rebuilds userData, playerProfile and statistics from the handler's combinedInfo and sets
    /// ServerStartTime. It reads LoginDetails.playFabId for the log line, so LoginDetails must be
    /// non-null here.
    /// </summary>
    void PullInitialDataComplete(PullInitialDataResult _result, DateTime _requestTime)
    {
        logger.Log("~~~~~~~~~~~~~~~~~~~ Logged in as: " + LoginDetails.playFabId + " ~~~~~~~~~~~~~~~~~~~~~~~");

        // Writable and read-only data are merged with Dictionary.Add, so a key present in both
        // sets throws on its second Add; the two sets must not share keys.
        userData.Clear();
        foreach (var item in _result.combinedInfo.UserData)
        {
            userData.Add(item.Key, item.Value.Value);
        }
        foreach (var item in _result.combinedInfo.UserReadOnlyData)
        {
            userData.Add(item.Key, item.Value.Value);
        }
        playerProfile = _result.combinedInfo.PlayerProfile;

        statistics.Clear();
        // Converts each StatisticValue into the StatisticModel shape that GetStatistic searches,
        // copying name, value and version.
        for (int i = 0; i < _result.combinedInfo.PlayerStatistics.Count; i++)
        {
            StatisticValue _value = _result.combinedInfo.PlayerStatistics[i];
            StatisticModel _model = new PlayFab.ClientModels.StatisticModel();
            _model.Name = _value.StatisticName;
            _model.Value = _value.Value;
            _model.Version = (int)_value.Version;
            statistics.Add(_model);
        }

        // serverTime is milliseconds since the Unix epoch; 1500 becomes 1970-01-01 00:00:01.5 UTC.
        ServerStartTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(_result.serverTime);

        // diff is server time minus send time. The next line subtracts it again, so the stored
        // value equals _requestTime: a server reading of 12:00:05 against a send time of 12:00:00
        // gives a diff of 5 s and a stored start of 12:00:00.
        TimeSpan diff = ServerStartTime - _requestTime;
        ServerStartTime = ServerStartTime.AddSeconds(-diff.TotalSeconds);

    }

    /// <summary>
    /// Re-reads only the listed read-only keys for the logged-in player and overwrites those
    /// entries in userData; other cached keys are kept. LoginDetails must be non-null.
    /// </summary>
    public void RefreshPlayerDataKeys(List<string> _keys, Action<GetUserDataResult> _success, Action<HatchiPlayFabError> _failed)
    {
        PlayFabClientAPI.GetUserReadOnlyData(new GetUserDataRequest()
        {
            Keys = _keys,
            PlayFabId = LoginDetails.playFabId
        }, (GetUserDataResult _result) =>
        {
            foreach (var item in _result.Data)
            {
                userData[item.Key] = item.Value.Value;
            }
            _success?.Invoke(_result);
        }, (PlayFabError _error) =>
        {
            _failed?.Invoke(GenerateHatchiPlayFabError(_error));
        });
    }

    #region HELPER FUNCTIONS
    /// <summary>
    /// Returns false with an empty string on a miss, where the player data variant below returns
    /// null.
    /// </summary>
    bool TryGetTitleDataValue(string _value, out string _return)
    {
        _return = string.Empty;
        if (titleData.ContainsKey(_value))
        {
            _return = titleData[_value];
            return true;
        }
        return false;
    }

    bool TryGetPlayerDataValue(string _value, out string _record)
    {
        _record = null;
        if (userData.ContainsKey(_value))
        {
            _record = userData[_value];
            return true;
        }
        return false;
    }

    /// <summary>
    /// Every request gets a PlayStream event and the revision pair current at build time, so a
    /// request built before GetCloudScriptVersion succeeds keeps the old revision. _params may be
    /// null; several callers pass null and assign FunctionParameter afterwards.
    /// </summary>
    ExecuteCloudScriptRequest MakeHatchiCloudScriptRequest(string _handler, Dictionary<string, string> _params)
    {
        ExecuteCloudScriptRequest _request = new ExecuteCloudScriptRequest();
        _request.FunctionName = _handler;
        _request.FunctionParameter = _params;
        _request.GeneratePlayStreamEvent = true;
        _request.SpecificRevision = CloudScriptVersion;
        _request.RevisionSelection = DefaultCloudScriptRevisionOption;

        return _request;
    }

    /// <summary>
    /// Wraps the single failure delegate in an array. A null delegate becomes a null entry, which
    /// the invoke loops skip through ?.Invoke.
    /// </summary>
    void ExecuteHatchiCloudScript<T>(ExecuteCloudScriptRequest _request, Action<T>[] _successDelegate, Action<HatchiPlayFabError> _failedDelegate, bool _sendEvents = false)
    {
        ExecuteHatchiCloudScript<T>(_request, _successDelegate, new Action<HatchiPlayFabError>[] { _failedDelegate }, _sendEvents);
    }

    /// <summary>
    /// Wraps both single delegates in one-element arrays for the main overload.
    /// </summary>
    void ExecuteHatchiCloudScript<T>(ExecuteCloudScriptRequest _request, Action<T> _successDelegate, Action<HatchiPlayFabError> _failedDelegate, bool _sendEvents = false)
    {
        ExecuteHatchiCloudScript<T>(_request, new Action<T>[] { _successDelegate }, new Action<HatchiPlayFabError>[] { _failedDelegate }, _sendEvents);
    }

    /// <summary>
    /// When _sendEvents is true, buffered events are pushed first and this request is sent only
    /// after that push succeeds. If the push fails, the request is never sent and this request's
    /// failure delegates get the push error. The push itself runs with _sendEvents false, so it
    /// never recurses.
    /// </summary>
    void ExecuteHatchiCloudScript<T>(ExecuteCloudScriptRequest _request, Action<T>[] _successDelegates, Action<HatchiPlayFabError>[] _failedDelegates, bool _sendEvents = false)
    {
        // Only a warning: the request below is still sent, and syncingFunction is overwritten with
        // the new name.
        if (!string.IsNullOrEmpty(syncingFunction))
        {
            logger.LogWarning("Failed to sync " + _request.FunctionName + " because " + syncingFunction + " was already desyncing, it will be ignored (Once Alex Makes it ignore it)");
        }

        if (_sendEvents)
        {
            // With an empty buffer, PushAllEvents calls this success lambda at once with null, so
            // the request goes out without a server round trip.
            PushAllEvents((ProcessEventsResult _result) =>
            {
                // Set only once the push has finished, because the push's own completion clears
                // syncingFunction just before this callback runs.
                syncingFunction = _request.FunctionName;

                ExecuteHatchiCloudScriptInternal(_request, _successDelegates, _failedDelegates);
            }, (HatchiPlayFabError _err) =>
            {
                syncingFunction = string.Empty;

                for (int i = 0; i < _failedDelegates.Length; i++)
                {
                    _failedDelegates[i]?.Invoke(_err);
                }
            });
        }
        else
        {
            syncingFunction = _request.FunctionName;

            ExecuteHatchiCloudScriptInternal(_request, _successDelegates, _failedDelegates);
        }
    }

    /// <summary>
    /// Sends the request and sorts the reply into success or failure. Success means no error was
    /// found and either FunctionResult is null, giving default(T), or the converted result is
    /// non-null. Every delegate in the matching array runs in array order.
    /// </summary>
    void ExecuteHatchiCloudScriptInternal<T>(ExecuteCloudScriptRequest _request, Action<T>[] _successDelegates, Action<HatchiPlayFabError>[] _failedDelegates)
    {
        PlayFabClientAPI.ExecuteCloudScript(_request, (ExecuteCloudScriptResult _result) =>
        {
            bool success = false;
            HatchiPlayFabError _error;
            
            // Concatenates all script log lines and the raw FunctionResult into one log entry per
            // call, whatever the outcome.
            string log = "All Logs for: " + _request.FunctionName + "\r\n" + GetResultLogs(_result.Logs);
            if(_result.FunctionResult != null)
                log += _result.FunctionResult.ToString();
            logger.Log(log);

            T _return = default(T);

            // A script exception or an error object in the returned JSON sends the call to the
            // failure path before any conversion is tried.
            if (CheckCloudScriptForError(_result, out _error) == false)
            {
                if (_result.FunctionResult == null)
                {
                    success = true;
                }
                else
                {
                    // If no error was found but the conversion yields null, success stays false
                    // while _error is still null, so the failure delegates receive null.
                    _return = HatchiUtils.GetResultAs<T>(_result);
                    if (_return != null)
                    {
                        success = true;
                    }
                }
            }

            // Cleared before any delegate runs, so a delegate that starts another request does not
            // trigger the warning.
            syncingFunction = string.Empty;
            if (success)
            {
                for (int i = 0; i < _successDelegates.Length; i++)
                {
                    _successDelegates[i]?.Invoke(_return);
                }
            }
            else
            {
                for (int i = 0; i < _failedDelegates.Length; i++)
                {
                    _failedDelegates[i]?.Invoke(_error);
                }
            }
        }, (PlayFabError _error) =>
        {
            HatchiPlayFabError _generatedError = GenerateHatchiPlayFabError(_error);
            HatchiErrorUtils.DisplayError(_generatedError, null);
            syncingFunction = string.Empty;
            for (int i = 0; i < _failedDelegates.Length; i++)
            {
                _failedDelegates[i]?.Invoke(_generatedError);
            }
        });
    }

    /// <summary>
    /// Finds an error in two places: a script exception in _result.Error, or an error object a
    /// handler put in its returned JSON. Returns true when either produced one, with _error filled;
    /// otherwise _error is null.
    /// </summary>
    public static bool CheckCloudScriptForError(ExecuteCloudScriptResult _result, out HatchiPlayFabError _error)
    {
        _error = null;

        if (_result.Error != null)
        {
            _error = new HatchiPlayFabError();
            // The error name is parsed into the enum by name. An unknown name makes Enum.TryParse
            // leave the default value instead of throwing.
            Enum.TryParse(_result.Error.Error, out _error.ErrorCode);
            _error.ErrorMessage = _result.Error.Message;
            _error.CloudScriptResult = _result;
            _error.Category = ErrorCategory.PlayFab;
            _error.Callstack = _result.Error.StackTrace;
        }
        else
        {
            if (_result.FunctionResult != null)
            {
                if (_result.FunctionResult is PlayFab.Json.JsonObject)
                {
                    PlayFab.Json.JsonObject jsonObj = (PlayFab.Json.JsonObject)_result.FunctionResult;
                    _error = CheckCloudScriptForErrorInternal(jsonObj);
                }
            }
        }
        return _error != null;
    }

    /// <summary>
    /// Searches a returned JSON object for an "hErr" member. When one is present, the error code is
    /// parsed by name with Enum.Parse, which throws on a name the enum lacks. Without "hErr", only
    /// the first member's value is followed, because the loop returns on its first pass.
    /// {"r":{"hErr":"X"}} is found, but {"a":1,"b":{"hErr":"X"}} returns null after checking "a".
    /// Non-object values end the search with null.
    /// </summary>
    static HatchiPlayFabError CheckCloudScriptForErrorInternal(object _obj)
    {
        if (_obj is JsonObject)
        {
            JsonObject jsonObj = (JsonObject)_obj;

            object error;
            if (jsonObj.TryGetValue("hErr", out error))
            {
                HatchiPlayFabError _error = new HatchiPlayFabError();

                _error.ErrorCode = (HatchiPlayFabErrorCodes)Enum.Parse(typeof(HatchiPlayFabErrorCodes), error.ToString());

                object errorMsg;
                jsonObj.TryGetValue("hErrMsg", out errorMsg);
                // A missing "hErrMsg" leaves errorMsg null, so ErrorMessage is null. A non-string
                // value throws on this cast.
                _error.ErrorMessage = (string)errorMsg;

                object errorCategory;
                jsonObj.TryGetValue("category", out errorCategory);
                // Category is optional; an unparseable name leaves the enum's default.
                if (errorCategory != null)
                {
                    ErrorCategory _category;
                    Enum.TryParse(errorCategory.ToString(), out _category);
                    _error.Category = _category;
                }

                return _error;
            }
            else
            {
                foreach (KeyValuePair<string, object> item in jsonObj)
                {
                    return CheckCloudScriptForErrorInternal(item.Value);
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Null in gives null out. The code is copied by numeric value, so a HatchiPlayFabErrorCodes
    /// name matches the PlayFab error only where both enums use the same number. The message is the
    /// SDK's full error report rather than the short message.
    /// </summary>
    public static HatchiPlayFabError GenerateHatchiPlayFabError(PlayFabError _error)
    {
        HatchiPlayFabError hErr = null;

        if (_error != null)
        {
            hErr = new HatchiPlayFabError();
            hErr.ErrorCode = (HatchiPlayFabErrorCodes)(int)_error.Error;
            hErr.ErrorMessage = _error.GenerateErrorReport();
            hErr.Category = ErrorCategory.PlayFab;
        }

        return hErr;
    }

    static string GetErrorDetails(PlayFabError _error)
    {
        return _error.ErrorMessage;
    }

    /// <summary>
    /// Builds a multi-line report of error name, message, call stack and all log lines.
    /// _result.Error must be non-null.
    /// </summary>
    static string GetErrorDetails(ExecuteCloudScriptResult _result)
    {
        ScriptExecutionError _error = _result.Error;
        return "\nError = '" + _error.Error + "'\n" +
            "Error Message = '" + _error.Message + "'\n" +
             "CallStack: " + _error.StackTrace + "\n" +
            GetResultLogs(_result.Logs);
    }

    /// <summary>
    /// Returns a header followed by one line per log message: logs "a" and "b" give "\nAll Logs
    /// follow below: \na\nb". A null list appends "No logs returned!" directly after the header
    /// with no newline.
    /// </summary>
    static string GetResultLogs(List<LogStatement> _logs)
    {
        string _return = "\nAll Logs follow below: ";
        if (_logs != null)
        {
            for (int i = 0; i < _logs.Count; i++)
            {
                _return += "\n" + _logs[i].Message;
            }
        }
        else
        {
            _return += "No logs returned!";
        }
        return _return;
    }

    /// <summary>
    /// Collects only entries whose Level is exactly "Error", case-sensitive. Returns null for a
    /// null list or when none match; otherwise "Error: " followed by each message on its own line.
    /// </summary>
    static string GetErrorLogs(List<LogStatement> _logs)
    {
        if (_logs == null)
        {
            return null;
        }
        string _return = "Error: ";
        int errorCount = 0;
        for (int i = 0; i < _logs.Count; i++)
        {
            if (_logs[i].Level == "Error")
            {
                errorCount++;
                _return += "\n" + _logs[i].Message;
            }
        }
        if (errorCount <= 0)
        {
            return null;
        }
        return _return;
    }

    #endregion

    #region Login stuff
    /// <summary>
    /// Serialized to JSON as the cached last account. worldId is the PlayFab username and worldName
    /// the display name. playFabId is filled only after a successful login.
    /// </summary>
    [Serializable]
    public class PlayFabLoginDetails
    {
        public string worldId;
        public string worldName;
        public string password;
        public string playFabId;
        public long playTime;
        public LevelSaveData playerLevel = new LevelSaveData()
        {
            level = 0,
        };
    }
    /// <summary>
    /// Current account; null after Awake until RefreshCachedAccounts loads one or SetLoginDetails
    /// sets one. Many request builders read LoginDetails.playFabId, so they need it set.
    /// </summary>
    public PlayFabLoginDetails LoginDetails { get; private set; }
    /// <summary>
    /// Moves None to LoggedIn on a successful login and back to None on a failed one; LoginStarted
    /// sets LoggingIn.
    /// </summary>
    public LoginStates LoginState { get; private set; }

    private const string playerPrefsPrefix = "PlayFab_";
    private const string playerPrefsUsername = "PlayFab_Username_";
    private const string playerPrefsPassword = "PlayFab_Password_";
    private const string playerPrefsRegistered = "PlayFab_Registered";
    private const string playerPrefsIsTempAccount = "PlayFab_IsTempAccount";

    /// <summary>
    /// DateTime.Now.Ticks, in local time and 100 ns units, taken at the start of every Login call.
    /// </summary>
    long loginTime;

    /// <summary>
    /// Unix epoch in UTC; base for ServerNowSeconds, ServerNowMiliseconds and the time part of
    /// generated world ids.
    /// </summary>
    public static DateTime EpochTime = new DateTime(1970, 01, 01, 0, 0, 0, 0, DateTimeKind.Utc);
    public static long LoginTime { get { return GameMaster.PlayFabManager.loginTime; } }

    /// <summary>
    /// Fixed details for a demo account, starting at level 29 with 0 xp.
    /// </summary>
    public static PlayFabLoginDetails DemoWorldDetails = new PlayFabLoginDetails()
    {
        playerLevel = new LevelSaveData()
        {
            level = 29,
            xp = 0
        },
        worldId = "YOUR_DEMO_WORLD_ID",
        password = "YOUR_ACCOUNT_PASSWORD",
        playFabId = "YOUR_DEMO_PLAYFAB_ID",
        worldName = "DEMOWORLD"
    };

    /// <summary>
    /// Unity calls Awake when the object loads, so LoginDetails starts null until Init loads a
    /// cached account.
    /// </summary>
    void Awake()
    {
        LoginDetails = null;
    }

    /// <summary>
    /// Global save-data key under which the single last-used account is stored as JSON.
    /// </summary>
    const string lastAccountKey = "LastAccount";
    const string cachedAccountsKey = "CachedAccounts";

    /// <summary>
    /// Loads the last account's JSON from global save data. The value used is the one
    /// SaveDataHandler.LoadData writes through its out parameter. An empty or null value leaves
    /// LoginDetails unchanged. Otherwise it is deserialized and the title screen list refreshed, if
    /// the UI exists.
    /// </summary>
    void RefreshCachedAccounts()
    {
        string _cachedDetails = PlayerPrefs.GetString(lastAccountKey);
        SaveDataHandler.LoadData(SaveDataHandler.SaveType.GlobalData, out _cachedDetails, lastAccountKey);
        if (!string.IsNullOrEmpty(_cachedDetails))
        {
            LoginDetails = JsonConvert.DeserializeObject<PlayFabLoginDetails>(_cachedDetails);
            if (UIMaster.instance != null)
            {
                UIMaster.TitleScreen.RefreshAccountList();
            }
        }
    }

    /// <summary>
    /// Serializes the current LoginDetails over the stored last account and, when the UI exists,
    /// always refreshes the title screen list.
    /// </summary>
    void ResaveCachedAccounts(bool _refreshTitleScreenList = false)
    {
        string _cachedDetails = JsonConvert.SerializeObject(LoginDetails);
        SaveDataHandler.SaveData(_cachedDetails, SaveDataHandler.SaveType.GlobalData, lastAccountKey);

        if (UIMaster.instance != null)
        {
            UIMaster.TitleScreen.RefreshAccountList();
        }
    }

    /// <summary>
    /// Builds a 20-character world id: a 10-digit device part followed by a 10-digit time part.
    /// Seconds since the epoch 123456789 give "0123456789"; larger values keep only their last 10
    /// digits. A device hash whose absolute value is 42 gives "0000000042". Two accounts made on
    /// one device in the same second get the same id.
    /// </summary>
    public PlayFabLoginDetails CreateAccountDetails(string _worldName)
    {
        string _worldId = ((long)(System.DateTime.UtcNow - EpochTime).TotalSeconds).ToString();
        _worldId = _worldId.PadLeft(10, '0');
        _worldId = _worldId.Substring(_worldId.Length - 10);

        string _deviceId = Mathf.Abs(SystemInfo.deviceUniqueIdentifier.GetHashCode()).ToString().PadLeft(10, '0');
        _deviceId = _deviceId.Substring(_deviceId.Length - 10);

        return new PlayFabLoginDetails() { worldId = _deviceId + _worldId, worldName = _worldName, password = "YOUR_ACCOUNT_PASSWORD" };
    }

    /// <summary>
    /// Registers an account that uses worldId as username and worldName as display name, with no
    /// email required. On success the details are stored and saved before the caller's callback
    /// runs. On failure the PlayFab error is converted twice, so the internal handler and the
    /// caller get separate objects.
    /// </summary>
    public void CreateAccount(PlayFabLoginDetails _details, Action<RegisterPlayFabUserResult> _success, Action<HatchiPlayFabError> _failed)
    {
        PlayFabClientAPI.RegisterPlayFabUser(new RegisterPlayFabUserRequest()
        {
            Username = _details.worldId,
            Password = _details.password,
            DisplayName = _details.worldName,
            RequireBothUsernameAndEmail = false
        },
            (RegisterPlayFabUserResult _createResponse) =>
            {
                CreateAccountSuccess(_createResponse, _details);
                _success?.Invoke(_createResponse);
            },
            (PlayFabError _createError) =>
            {
                CreateAccountFailed(GenerateHatchiPlayFabError(_createError));
                _failed?.Invoke(GenerateHatchiPlayFabError(_createError));
            }
        );
    }

    /// <summary>
    /// Saves the details as they were passed in; playFabId is filled in only by a later successful
    /// Login.
    /// </summary>
    void CreateAccountSuccess(RegisterPlayFabUserResult _result, PlayFabLoginDetails _details)
    {
        SetLoginDetails(_details);
    }

    void CreateAccountFailed(HatchiPlayFabError _error)
    {
    }

    /// <summary>
    /// Logs in with the world id and password. Profile, account info and read-only data are
    /// requested in the same call, so world name, level and play time come from the login reply.
    /// loginTime is recorded before the request is sent.
    /// </summary>
    public void Login(PlayFabLoginDetails _details, Action<LoginResult> _success, Action<HatchiPlayFabError> _failed)
    {
        loginTime = System.DateTime.Now.Ticks;
        var loginRequest = new LoginWithPlayFabRequest()
        {
            Username = _details.worldId,
            Password = _details.password,
            InfoRequestParameters = new GetPlayerCombinedInfoRequestParams()
            {
                GetPlayerProfile = true,
                GetUserAccountInfo = true,
                GetUserReadOnlyData = true
            }
        };
        PlayFabClientAPI.LoginWithPlayFab(loginRequest,
            (LoginResult _r) =>
            {
                // Extra details are read only when the profile came back. Without it, the world
                // name, level and play time passed in are kept.
                if (_r.InfoResultPayload.PlayerProfile != null)
                {
                    _details.worldName = _r.InfoResultPayload.PlayerProfile.DisplayName;
                    if (_r.InfoResultPayload.UserReadOnlyData != null)
                    {
                        if (_r.InfoResultPayload.UserReadOnlyData.ContainsKey("PlayerLevels"))
                        {
                            UserDataRecord levelData = _r.InfoResultPayload.UserReadOnlyData["PlayerLevels"];
                            // "PlayerLevels" holds a JSON map of level records. Its "Player" entry
                            // becomes the account level; a map without that key throws
                            // KeyNotFoundException.
                            Dictionary<string, LevelSaveData> levelSaveData = JsonConvert.DeserializeObject<Dictionary<string, LevelSaveData>>(levelData.Value);
                            if (levelSaveData != null)
                            {
                                _details.playerLevel = levelSaveData["Player"];
                            }
                        }

                        if (_r.InfoResultPayload.UserReadOnlyData.ContainsKey("playTime"))
                        {
                            UserDataRecord timeData = _r.InfoResultPayload.UserReadOnlyData["playTime"];
                            if (timeData != null)
                            {
                                // On a parse failure TryParse sets playTime to 0, and the bad
                                // value is logged.
                                if (long.TryParse(timeData.Value, out _details.playTime) == false)
                                {
                                    Debug.LogError("Could not parse playTime '" + timeData.Value + "' into long value.");
                                }
                            }
                        }
                    }
                }

                // LoginComplete runs before the caller's callback, so LoginDetails and LoginState
                // are already updated when the caller is told.
                LoginComplete(_r, _details);
                _success?.Invoke(_r);
            },
            (PlayFabError _e) =>
            {
                // LoginFailed hides the spinner and shows the error itself; the caller then gets a
                // separately built copy.
                var _error = GenerateHatchiPlayFabError(_e);
                LoginFailed(_error, _details);
                _failed?.Invoke(GenerateHatchiPlayFabError(_e));
            });
    }

    void LoginStarted()
    {
        LoginState = LoginStates.LoggingIn;
    }

    /// <summary>
    /// Stores the PlayFab id on the details and saves them through SetLoginDetails, so the cached
    /// account carries the id from then on.
    /// </summary>
    void LoginComplete(LoginResult _result, PlayFabLoginDetails _details)
    {
        _details.playFabId = _result.PlayFabId;
        SetLoginDetails(_details);
        LoginDetails = _details;
        LoginState = LoginStates.LoggedIn;
    }

    void LoginFailed(HatchiPlayFabError _e, PlayFabLoginDetails _details)
    {
        if (UIMaster.instance != null)
        {
            UIMaster.SpinningBlocker.Hide();
        }

        HatchiErrorUtils.DisplayError(_e, null);
        LoginState = LoginStates.None;
    }

    /// <summary>
    /// Sends no parameters; the handler acts on the calling player.
    /// </summary>
    public void DeleteAccount(Action<EmptyPlayFabResult> _success, Action<HatchiPlayFabError> _failed)
    {
        ExecuteCloudScriptRequest request = MakeHatchiCloudScriptRequest("Debug_DeleteAccountHandler", null);
        ExecuteHatchiCloudScript<EmptyPlayFabResult>(request, _success, _failed);
    }

    /// <summary>
    /// Replaces the current account and persists it at once as the cached last account.
    /// </summary>
    public void SetLoginDetails(PlayFabLoginDetails _details)
    {
        LoginDetails = _details;
        ResaveCachedAccounts();
    }

    /// <summary>
    /// Updates the cached level of the current account and saves it; LoginDetails must be non-null.
    /// </summary>
    public void UpdateSavedWorldLevel(int _level)
    {
        LoginDetails.playerLevel.level = LoginDetails.playerLevel.level = _level;
        ResaveCachedAccounts();
    }

    public enum LoginStates
    {
        None,
        LoggingIn,
        LoggedIn,
    }

    #endregion

    #region Friend Code
    /// <summary>
    /// Egg codes are sanitised to 9 characters and friend codes to 10; SanitiseCode uses these
    /// lengths to truncate.
    /// </summary>
    const int regularCodeLength = 9;
    const int friendCodeLength = 10;

    public enum FriendCodeResults
    {
        FriendCodeError,
        FriendCodeValid,
    }

    /// <summary>
    /// Sanitised code most recently sent by ValidateEggCode or ValidateFriendCode, set before the
    /// request goes out.
    /// </summary>
    public string lastCodeScanned { get; private set; }
    bool lastCodeWasFriendCode = false;

    /// <summary>
    /// Normalises a typed or scanned code: upper-case, then B, I, O, S and Z become 8, 1, 0, 5 and
    /// 2, then newlines and spaces are removed. "sob 12" becomes "50812". Only "\n" and spaces are
    /// stripped; tabs and "\r" stay.
    /// </summary>
    string SanitiseCode(string _code, int _codeLength)
    {
        _code = _code.ToUpper();
        _code = _code.Replace('B', '8');
        _code = _code.Replace('I', '1');
        _code = _code.Replace('O', '0');
        _code = _code.Replace('S', '5');
        _code = _code.Replace('Z', '2');
        _code = _code.Replace("\n", string.Empty);
        _code = _code.Replace(" ", string.Empty);

        //Anything over our length get killed
        if (_code.Length > _codeLength)
        {
            // A 9-length egg code with exactly one extra trailing "F" is left whole, so
            // "123456789F" is kept at 10 characters. Any other overlong code is cut: "1234567890"
            // becomes "123456789".
            if(_codeLength == regularCodeLength && _code.Length == _codeLength + 1 && _code.EndsWith("F"))
            {
                //Special logic for egg codes
            }
            else
            {
                _code = _code.Substring(0, _codeLength);
            }
        }

        return _code;
    }

    [Serializable]
    public class PlayFabFriendDetails
    {
        public string playFabId;
        public string name;
    }
    #endregion

    #region Currency
    /// <summary>
    /// Versioned title data lookup for "CatalogVersion"; empty string when neither key exists.
    /// </summary>
    string CatalogVersion
    {
        get
        {
            string _return;
            if (GetTitleDataByVersion("CatalogVersion", out _return))
            {
                return _return;
            }
            return string.Empty;
        }
    }
    #endregion
    #region Title Data

    /// <summary>
    /// Tries the key with the data version suffix first, then the plain key. With dataVersion "0.0"
    /// and key "Shop", "Shop_0.0" wins over "Shop". _value is empty on a miss.
    /// </summary>
    public bool GetTitleDataByVersion(string _key, out string _value)
    {
        _value = string.Empty;
        //First check if we are version specific
        if (TryGetTitleDataValue(_key + "_" + DataVersion, out _value))
        {
            return true;
        }
        else if (TryGetTitleDataValue(_key, out _value))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the versioned title data text for the key, or an empty string when neither key
    /// exists.
    /// </summary>
    public string GetCSVData(string _key, TextAsset _offlineCSV)
    {
        string csvData;
        GetTitleDataByVersion(_key, out csvData);
        return csvData;
    }

    /// <summary>
    /// Same version-first lookup as GetTitleDataByVersion, but over userData, with null instead of
    /// an empty string on a miss.
    /// </summary>
    public bool GetPlayerDataByVersion(string _key, out string _value)
    {
        _value = null;
        //First check if we are version specific
        if (TryGetPlayerDataValue(_key + "_" + DataVersion, out _value))
        {
            return true;
        }
        else if (TryGetPlayerDataValue(_key, out _value))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Changes only the local cache; nothing is sent to the server. The versioned key is
    /// overwritten only if it is already cached; otherwise the plain key is written, so this never
    /// creates a versioned key.
    /// </summary>
    public void LocallySetPlayerDataByVersion(string _key, string _newValue)
    {
        if (userData.ContainsKey(_key + "_" + dataVersion))
        {
            userData[_key + "_" + dataVersion] = _newValue;
        }
        else
        {
            userData[_key] = _newValue;
        }
    }
    #endregion
    #region Statistics
    /// <summary>
    /// Searches the cached statistics from the last PullInitialData.
    /// </summary>
    public bool GetStatistic(string _name, out int _value)
    {
        return GetStatistic(statistics, _name, out _value);
    }

    /// <summary>
    /// Returns the first entry whose name matches exactly. When none does, it returns false with
    /// value 0. The list must be non-null.
    /// </summary>
    public static bool GetStatistic(List<StatisticModel> _statistics, string _name, out int _value)
    {
        _value = 0;
        for (int i = 0; i < _statistics.Count; i++)
        {
            if (_statistics[i].Name == _name)
            {
                _value = _statistics[i].Value;
                return true;
            }
        }

        return false;
    }
    #endregion


    #region API Commands
    /// <summary>
    /// Set by GetCloudScriptVersionSuccess, and 0 until then or when the server returns no version.
    /// </summary>
    public int CloudScriptVersion { get; private set; }
    public CloudScriptRevisionOption DefaultCloudScriptRevisionOption { get; private set; }
    /// <summary>
    /// Set in the inspector; used as the revision option when CheckInitialVersion returns no
    /// version.
    /// </summary>
    [SerializeField]
    private CloudScriptRevisionOption cloudScriptFallbackRevision;

    /// <summary>
    /// Sanitises the code as an egg code and records it. It serializes a separate three-entry
    /// dictionary to JSON and sends only that JSON's HatchiUtils.Md5Sum digest as "hash". The
    /// dictionary itself is never sent. Changing its entries, their order, key names or the
    /// serializer settings changes the digest. LoginDetails must be non-null.
    /// </summary>
    public void ValidateEggCode(string _code, Action<RedeemCodeResult> _success, Action<HatchiPlayFabError> _failed)
    {
        lastCodeScanned = SanitiseCode(_code, regularCodeLength);
        //Calls the cloudscript function to redeem a reward
        Dictionary<string, string> payload = new Dictionary<string, string>
        {
            { "code", lastCodeScanned },
            { "playerID", LoginDetails.playFabId },
            { "password", "YOUR_FUNCTION_HASH_SECRET" },
        };
        string payloadJson = JsonConvert.SerializeObject(payload);
        string hashHexStringLowerCase = HatchiUtils.Md5Sum(payloadJson);

        ExecuteCloudScriptRequest request = MakeHatchiCloudScriptRequest(
            "ValidateScannedCodeHandler",
            new Dictionary<string, string>
            {
                {"code", lastCodeScanned},
                {"playfabID", LoginDetails.playFabId},
                {"dataVersion", DataVersion},
                {"hash", hashHexStringLowerCase }
            });
        ExecuteHatchiCloudScript<RedeemCodeResult>(request, _success, _failed);
    }

    /// <summary>
    /// Sanitises to the 10-character friend code length, records it and sends only the code;
    /// buffered events are not pushed first.
    /// </summary>
    public void ValidateFriendCode(string _code, Action<RedeemFriendResult> _success, Action<HatchiPlayFabError> _failed)
    {
        lastCodeScanned = SanitiseCode(_code, friendCodeLength);
        //Calls the cloudscript function to redeem a reward
        ExecuteCloudScriptRequest request = MakeHatchiCloudScriptRequest(
            "FindFriendCodeHandler",
            new Dictionary<string, string>
            {
                { "code", lastCodeScanned }
            });
        ExecuteHatchiCloudScript<RedeemFriendResult>(request, _success, _failed);
    }

    /// <summary>
    /// Sends only the data version; the handler decides the hatch outcome.
    /// </summary>
    public void AttemptNoCodeHatch(Action<AttemptHatchResult> _success, Action<HatchiPlayFabError> _failed)
    {
        //Calls the cloudscript function to redeem a reward
        ExecuteCloudScriptRequest request = MakeHatchiCloudScriptRequest(
            "AttemptNoCodeHatchHandler",
            new Dictionary<string, string>
            {
                {"dataVersion", DataVersion}
            });
        ExecuteHatchiCloudScript<AttemptHatchResult>(request, _success, _failed);
    }

    /// <summary>
    /// Sends only the data version; the caller gets an empty result on success.
    /// </summary>
    public void ClearPendingEggHatch(Action<EmptyPlayFabResult> _success, Action<HatchiPlayFabError> _failed)
    {
        //Calls the cloudscript function to make a player no longer pending
        ExecuteCloudScriptRequest request = MakeHatchiCloudScriptRequest(
            "ClearPendingEggHatchHandler",
            new Dictionary<string, string>
            {
                {"dataVersion", DataVersion}
            });
        ExecuteHatchiCloudScript<EmptyPlayFabResult>(request, _success, _failed);
    }

    /// <summary>
    /// The minigame type is sent as its integer value, so MinigameTypes = 2 is sent as "2".
    /// </summary>
    public void RollMinigameReward(MinigameTypes _minigameType, int _score, Action<RollMinigameRewardResult> _success, Action<HatchiPlayFabError> _failed)
    {
        //Calls the cloudscript function to roll for minigame rewards
        ExecuteCloudScriptRequest request = MakeHatchiCloudScriptRequest(
            "RollMinigameRewardHandler",
            new Dictionary<string, string>
            {
                {"minigameType", ((int)_minigameType).ToString()},
                {"score",  _score.ToString()},
                {"dataVersion", DataVersion}
            });
        ExecuteHatchiCloudScript<RollMinigameRewardResult>(request, _success, _failed);
    }

    /// <summary>
    /// Runs with _sendEvents true, so buffered events reach the server before the sale request is
    /// sent.
    /// </summary>
    public void SellItem(string _itemInstanceId, int _amount, Action<SellItemResult> _success, Action<HatchiPlayFabError> _failed)
    {
        //Calls the cloudscript function to sell an item
        ExecuteCloudScriptRequest request = MakeHatchiCloudScriptRequest(
            "SellItemHandler",
            new Dictionary<string, string>
            {
                {"itemInstanceId", _itemInstanceId},
                {"amount", _amount.ToString()},
                {"dataVersion", DataVersion}
            });
        ExecuteHatchiCloudScript<SellItemResult>(request, _success, _failed, true);
    }

    /// <summary>
    /// Looks up the item's defaults to find which currency it is bought with, so _itemData must be
    /// non-null for the item id. _consume is sent as "True" or "False". Buffered events are pushed
    /// first.
    /// </summary>
    public void PurchaseItem(string _item, int _amount, bool _consume = false, string _storeId = "", Action<HatchiPurchaseItemResult> _success = null, Action<HatchiPlayFabError> _failed = null)
    {
        //Get The itemData
        ItemData _itemData = GameMaster.InventoryManager.GetItemDefaults(_item);

        //Calls the cloudscript function to buy an item
        ExecuteCloudScriptRequest request = MakeHatchiCloudScriptRequest(
            "PurchaseItemHandler",
            new Dictionary<string, string>
            {
                {"itemId", _item},
                {"amount", _amount.ToString()},
                {"consume", _consume.ToString()},
                {"storeId", _storeId},
                {"purchaseType", CurrencyManager.CurrencyTypeToCode(_itemData.PurchaseType)},
                {"dataVersion", DataVersion}
            });
        ExecuteHatchiCloudScript<HatchiPurchaseItemResult>(request, _success, _failed, true);
    }

    /// <summary>
    /// Sends an empty parameter dictionary rather than null, and pushes buffered events first.
    /// </summary>
    public void RefreshInventory(Action<GetInventoryResult> _success, Action<HatchiPlayFabError> _failed)
    {

        //Calls the cloudscript function to refresh the inventory
        ExecuteCloudScriptRequest request = MakeHatchiCloudScriptRequest("RefreshInventoryHandler", new Dictionary<string, string>());

        ExecuteHatchiCloudScript<GetInventoryResult>(request, _success, _failed, true);
    }

    /// <summary>
    /// The "hash" digest is computed from a two-entry dictionary of the player id and one constant
    /// entry; the item id and count are sent as plain parameters. Buffered events are pushed first,
    /// and both callbacks are optional.
    /// </summary>
    public void ConsumeItem(string _itemInstanceId, int _consumeCount = 1, Action<HatchiConsumeItemResult> _success = null, Action<HatchiPlayFabError> _failed = null)
    {
        //Calls the cloudscript function to consume an item
        Dictionary<string, string> payload = new Dictionary<string, string>
        {
            { "playerID", LoginDetails.playFabId },
            { "password", "YOUR_FUNCTION_HASH_SECRET" },
        };
        string payloadJson = JsonConvert.SerializeObject(payload);
        string hashHexStringLowerCase = HatchiUtils.Md5Sum(payloadJson);

        ExecuteCloudScriptRequest request = MakeHatchiCloudScriptRequest(
            "ConsumeItemHandler",
            new Dictionary<string, string>
            {
                {"itemInstanceId", _itemInstanceId},
                {"consumeCount", _consumeCount.ToString()},
                {"dataVersion", DataVersion},
                {"hash", hashHexStringLowerCase }
            });

        ExecuteHatchiCloudScript<HatchiConsumeItemResult>(request, _success, _failed, true);
    }

    /// <summary>
    /// Debug handler that credits an item as if a purchase had been validated; buffered events are
    /// pushed first.
    /// </summary>
    public void Debug_FakeValidateItem(string _itemId, Action<ValidatePurchaseResult> _success, Action<HatchiPlayFabError> _failed)
    {
        //Calls the cloudscript function to validate a purchase after its been receipted
        ExecuteCloudScriptRequest request = MakeHatchiCloudScriptRequest(
            "Debug_FakeValidateItemHandler",
            new Dictionary<string, string>
            {
                {"itemId", _itemId},
                {"password", "YOUR_DEBUG_FUNCTION_PASSWORD"},
                {"dataVersion", DataVersion}
            });
        ExecuteHatchiCloudScript<ValidatePurchaseResult>(request, _success, _failed, true);
    }

    /// <summary>
    /// Calls the PlayFab client API directly, not CloudScript, so no revision, syncingFunction
    /// tracking or event push applies. On success the caller gets a new empty
    /// ValidatePurchaseResult, and the PlayFab result is dropped.
    /// </summary>
    public void ValidatePurchase_Google(string _regionCurrencyCode, uint _purchaseCost, string _receipt, string _signature, bool _consume, Action<ValidatePurchaseResult> _success, Action<HatchiPlayFabError> _failed)
    {
        //Calls the playfab function to validate a purchase after its been receipted
        PlayFabClientAPI.ValidateGooglePlayPurchase(new ValidateGooglePlayPurchaseRequest()
        {
            CurrencyCode = _regionCurrencyCode,
            PurchasePrice = _purchaseCost,
            ReceiptJson = _receipt,
            Signature = _signature
        },
            (ValidateGooglePlayPurchaseResult _result) =>
            {
                _success?.Invoke(new ValidatePurchaseResult());
            },
            (PlayFabError _e) =>
            {
                HatchiPlayFabError _err = GenerateHatchiPlayFabError(_e);
                _failed?.Invoke(_err);
            }
        );
    }

    /// <summary>
    /// Direct PlayFab call like the Google variant, with the price as an int; success yields a new
    /// empty ValidatePurchaseResult.
    /// </summary>
    public void ValidatePurchase_IOS(string _regionCurrencyCode, int _purchaseCost, string _receipt, Action<ValidatePurchaseResult> _success, Action<HatchiPlayFabError> _failed)
    {
        //Calls the playfab function to validate a purchase after its been receipted
        PlayFabClientAPI.ValidateIOSReceipt(new ValidateIOSReceiptRequest()
        {
            CurrencyCode = _regionCurrencyCode,
            PurchasePrice = _purchaseCost,
            ReceiptData = _receipt
        },
            (ValidateIOSReceiptResult _result) =>
            {
                _success?.Invoke(new ValidatePurchaseResult());
            },
            (PlayFabError _e) =>
            {
                HatchiPlayFabError _err = GenerateHatchiPlayFabError(_e);
                _failed?.Invoke(_err);
            }
        );
    }

    /// <summary>
    /// Builds its request by hand, so it always uses RevisionSelection Specific with
    /// CloudScriptVersion, even when the fallback option is active, and sets no PlayStream flag.
    /// Product ids are joined with "|", UTF-8 encoded and base64 encoded: ["a","b"] becomes "a|b"
    /// and then "YXxi". An id containing "|" cannot be told apart after the join.
    /// </summary>
    public void RestorePurchases_Android(List<string> _productIds, Action<EmptyPlayFabResult> _success, Action<HatchiPlayFabError> _failed)
    {
        //Calls the cloudscript function
        ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest()
        {
            FunctionName = "RestorePurchasesAndroidHandler",
            FunctionParameter = new Dictionary<string, string>
            {
                {"purchases", Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Join("|", _productIds.ToArray())))},
                {"dataVersion", dataVersion }
            },
            SpecificRevision = CloudScriptVersion,
            RevisionSelection = CloudScriptRevisionOption.Specific
        };

        ExecuteHatchiCloudScript<EmptyPlayFabResult>(request, _success, _failed);
    }

    /// <summary>
    /// The caller's success delegate goes straight to the SDK and receives the raw PlayFab result;
    /// only failures are converted.
    /// </summary>
    public void RestorePurchases_IOS(string _receipt, Action<RestoreIOSPurchasesResult> _success, Action<HatchiPlayFabError> _failed)
    {
        //Calls the playfab function to restore purchases from a receipt
        PlayFabClientAPI.RestoreIOSPurchases(new RestoreIOSPurchasesRequest()
        {
            ReceiptData = _receipt
        },
            _success,
            (PlayFabError _e) =>
            {
                _failed?.Invoke(GenerateHatchiPlayFabError(_e));
            }
        );
    }

    /// <summary>
    /// Direct PlayFab call returning the raw store result for the given store id.
    /// </summary>
    public void GetStoreItems(string _storeId, Action<GetStoreItemsResult> _success, Action<HatchiPlayFabError> _failed)
    {
        //Calls the playfab function to retrieve the store items
        PlayFabClientAPI.GetStoreItems(new GetStoreItemsRequest() { StoreId = _storeId },
            (GetStoreItemsResult _r) =>
            {
                _success?.Invoke(_r);
            }, (PlayFabError _e) =>
            {
                HatchiPlayFabError _err = GenerateHatchiPlayFabError(_e);
                _failed?.Invoke(_err);
            });
    }

    /// <summary>
    /// roomId defaults to -1, and the environment is sent as its integer value; events are not
    /// pushed first.
    /// </summary>
    public void RetrieveSaveData(EnvironmentTypes _environment, Action<RetrieveSaveDataResult> _successfulDownload, Action<HatchiPlayFabError> _failedDownload, int _roomID = -1)
    {
        //Calls the cloudscript function to retreive the environment data
        ExecuteCloudScriptRequest request = MakeHatchiCloudScriptRequest(
            "GetEnvironmentDataHandler",
            new Dictionary<string, string>
            {
                {"roomId", _roomID.ToString()},
                {"environment", ((int)_environment).ToString()}
            });
        ExecuteHatchiCloudScript<RetrieveSaveDataResult>(request, _successfulDownload, _failedDownload);
    }

    /// <summary>
    /// Currency goes as its code and the plot id as its integer value; buffered events are pushed
    /// first.
    /// </summary>
    public void UnlockPlot(Currency _currency, Landscape.GridPlotIDs _plotId, Action<PlotUnlockResult> _success = null, Action<HatchiPlayFabError> _failed = null)
    {
        //Calls the cloudscript function to unlock a plot
        ExecuteCloudScriptRequest request = MakeHatchiCloudScriptRequest(
            "UnlockPlotHandler",
            new Dictionary<string, string>
            {
                { "purchaseType", CurrencyManager.CurrencyTypeToCode(_currency) },
                { "plotId", ((int)_plotId).ToString() },
            });
        ExecuteHatchiCloudScript<PlotUnlockResult>(request, _success, _failed, true);
    }

    /// <summary>
    /// The achievement is sent as its integer value, after buffered events are pushed.
    /// </summary>
    public void CollectAchievement(AchievementTypes _achievement, Action<CollectAchievementResult> _success, Action<HatchiPlayFabError> _failed)
    {
        //Calls the cloudscript function to collect an achievement
        ExecuteCloudScriptRequest request = MakeHatchiCloudScriptRequest(
            "CollectAchievementHandler",
            new Dictionary<string, string>
            {
                {"achievement", ((int)_achievement).ToString()},
                {"dataVersion", dataVersion}
            });
        ExecuteHatchiCloudScript<CollectAchievementResult>(request, _success, _failed, true);
    }

    /// <summary>
    /// Pushes buffered events first, so the goals fetched reflect them.
    /// </summary>
    public void RefreshGoalData(Action<RefreshGoalDataResult> _success, Action<HatchiPlayFabError> _failed)
    {
        //Calls the cloudscript function to retreive the goals
        ExecuteCloudScriptRequest request = MakeHatchiCloudScriptRequest(
            "RefreshGoalDataHandler",
            new Dictionary<string, string>
            {
                {"dataVersion", dataVersion}
            });
        ExecuteHatchiCloudScript<RefreshGoalDataResult>(request, _success, _failed, true);
    }

    /// <summary>
    /// Sends the story id and chapter number after pushing buffered events.
    /// </summary>
    public void ClaimGoalChapter(string _storyId, int _chapter, Action<ClaimChapterResult> _success, Action<HatchiPlayFabError> _failed)
    {
        //Calls the cloudscript function to claim goal chapter prize
        ExecuteCloudScriptRequest request = MakeHatchiCloudScriptRequest(
            "ClaimChapterHandler",
            new Dictionary<string, string>
            {
                {"storyId", _storyId},
                {"chapter",  _chapter.ToString()},
                {"dataVersion", dataVersion}
            });
        ExecuteHatchiCloudScript<ClaimChapterResult>(request, _success, _failed, true);
    }

    /// <summary>
    /// Sends the instance, the upgrade type as an integer and the cost the client expects under
    /// "speedUpCost", after pushing buffered events.
    /// </summary>
    public void AttemptUpgradeSpeedUp(string _instanceId, UpgradeTypes _upgradeType, int _expectedCost, Action<AttemptSpeedUpResult> _success, Action<HatchiPlayFabError> _failed)
    {
        ExecuteCloudScriptRequest request = MakeHatchiCloudScriptRequest(
            "SpeedUpBuildingHandler",
            new Dictionary<string, string>
            {
                {"instanceId", _instanceId.ToString()},
                {"speedUpCost",  _expectedCost.ToString()},
                {"upgradeType",  ((int)_upgradeType).ToString()},
                {"dataVersion", dataVersion}
            });

        ExecuteHatchiCloudScript<AttemptSpeedUpResult>(request, _success, _failed, true);
    }

    /// <summary>
    /// Debug handler; buffered events are pushed first.
    /// </summary>
    public void Debug_MaxGiggleTreeLevel(Action<EmptyPlayFabResult> _success, Action<HatchiPlayFabError> _failed)
    {
        ExecuteCloudScriptRequest request = MakeHatchiCloudScriptRequest(
            "Debug_MaxOutGiggleTreeHandler",
            new Dictionary<string, string>
            {
                {"password", "YOUR_DEBUG_FUNCTION_PASSWORD"}
            });

        ExecuteHatchiCloudScript<EmptyPlayFabResult>(request, _success, _failed, true);
    }

    /// <summary>
    /// Debug handler returning the reward it granted; buffered events are pushed first.
    /// </summary>
    public void Debug_RewardNextDailyReward(Action<Debug_RewardNextDailyRewardResult> _success, Action<HatchiPlayFabError> _failed)
    {
        ExecuteCloudScriptRequest request = MakeHatchiCloudScriptRequest(
            "Debug_RewardNextDailyRewardHandler",
            new Dictionary<string, string>
            {
                {"password", "YOUR_DEBUG_FUNCTION_PASSWORD"},
                {"dataVersion", dataVersion}
            });

        ExecuteHatchiCloudScript<Debug_RewardNextDailyRewardResult>(request, _success, _failed, true);
    }

    /// <summary>
    /// Debug handler; buffered events are pushed first.
    /// </summary>
    public void Debug_BecomeVIP(Action<EmptyPlayFabResult> _success, Action<HatchiPlayFabError> _failed)
    {
        ExecuteCloudScriptRequest request = MakeHatchiCloudScriptRequest(
            "Debug_BecomeVIPHandler",
            new Dictionary<string, string>
            {
                {"password", "YOUR_DEBUG_FUNCTION_PASSWORD"},
                {"dataVersion", dataVersion}
            });

        ExecuteHatchiCloudScript<EmptyPlayFabResult>(request, _success, _failed, true);
    }

    /// <summary>
    /// Sent without pushing buffered events first.
    /// </summary>
    public void MarkAllFTUEComplete(Action<EmptyPlayFabResult> _success, Action<HatchiPlayFabError> _failed)
    {
        ExecuteCloudScriptRequest request = MakeHatchiCloudScriptRequest(
            "MarkAllFTUECompleteHandler",
            new Dictionary<string, string>
            {
                {"dataVersion", dataVersion}
            });

        ExecuteHatchiCloudScript<EmptyPlayFabResult>(request, _success, _failed);
    }
    #endregion

    #region EVENTS
    /// <summary>
    /// Running total of JSONSize over the buffered events. AddEvent compares it with 20000, and
    /// PushAllEvents resets it.
    /// </summary>
    static int jsonSize = 0;
    const int maxBufferedEvents = 10;

    /// <summary>
    /// Appends to the live instance's buffer and adds the event's JSON size. When the total passes
    /// 20000, everything is pushed at once with no callbacks: sizes 15000 then 6000 reach 21000 and
    /// push, while a total of exactly 20000 does not. Returns the same event.
    /// </summary>
    public static PlayFabEvent AddEvent(PlayFabEvent _event)
    {
        GameMaster.PlayFabManager.events.Add(_event);
        int eventSize = _event.JSONSize();
        jsonSize += eventSize;
        if (jsonSize > 20000)
        {
            GameMaster.PlayFabManager.PushAllEvents();
        }
        return _event;
    }

    /// <summary>
    /// Events recorded but not yet sent.
    /// </summary>
    List<PlayFabEvent> events = new List<PlayFabEvent>();
    /// <summary>
    /// Events sent and awaiting a result, keyed by eventId. Entries leave only when a successful
    /// push lists them in its results; a duplicate eventId makes Dictionary.Add throw.
    /// </summary>
    Dictionary<string, PlayFabEvent> pendingEvents = new Dictionary<string, PlayFabEvent>();

    /// <summary>
    /// Sends all buffered events to ProcessEventsHandler, with the current environment, room and
    /// custom environment data. jsonSize is reset first, even when there is nothing to send. With
    /// an empty buffer, _success is called at once with null and no request is made.
    /// </summary>
    public void PushAllEvents(Action<ProcessEventsResult> _success = null, Action<HatchiPlayFabError> _failed = null)
    {
        jsonSize = 0;
        if (events.Count <= 0)
        {
            _success?.Invoke(null);
            return;
        }

        for (int i = 0; i < events.Count; i++)
        {
            pendingEvents.Add(events[i].eventId, events[i]);
        }

        // The whole batch is serialized here, so clearing the list after the call does not change
        // the payload.
        string eventsStr = JsonConvert.SerializeObject(events);

        //Calculate Environment Data
        EnvironmentTypes environment = EnvironmentTypes.NA;
        Dictionary<string, string> environmentData = new Dictionary<string, string>();
        // Without a placement manager the environment stays NA with empty custom data; only the
        // Indoor environment sends a real room id, otherwise it is -1.
        if (GameMaster.PlacementManager != null)
        {
            environment = GameMaster.PlacementManager.CurrentEnvironmentType;
            GameMaster.PlacementManager.GetWorldCustomData(ref environmentData);
        }

        int roomId = -1;
        if (environment == EnvironmentTypes.Indoor)
        {
            roomId = PlacementManagerIndoor.HouseData.houseInstanceId;
        }

        //Calls the cloudscript function to sync the events
        ExecuteCloudScriptRequest request = MakeHatchiCloudScriptRequest(
            "ProcessEventsHandler",
            new Dictionary<string, string>
            {
                {"events", eventsStr},
                {"roomId", roomId.ToString()},
                {"environment", ((int)environment).ToString()},
                {"dataVersion", DataVersion},
                { "customEnvironmentSaveData", JsonConvert.SerializeObject(environmentData) }
            });
        // Sent without _sendEvents. The caller's delegate runs before the internal one in each
        // array, so on success the caller runs before the events are marked executed or reverted.
        ExecuteHatchiCloudScript<ProcessEventsResult>(request, new Action<ProcessEventsResult>[] { _success, PushAllEventsSuccess }, new Action<HatchiPlayFabError>[] { _failed, PushAllEventsFailed });

        // Cleared once the request has been handed off; events added after this point form the
        // next batch.
        events.Clear();
    }

    /// <summary>
    /// Hands the per-event results from the handler to ProcessCompletedEvents; the results array
    /// must be non-null.
    /// </summary>
    void PushAllEventsSuccess(ProcessEventsResult _result)
    {
        ProcessCompletedEvents(_result.results);
    }

    /// <summary>
    /// Unless IgnoreMaintenence is set, shows the error with a callback that sends the player back
    /// to the menu.
    /// </summary>
    void PushAllEventsFailed(HatchiPlayFabError _error)
    {
        if (!GameMaster.PlayFabManager.IgnoreMaintenence)
        {
            HatchiErrorUtils.DisplayError(_error, () =>
            {
                SceneHandlingManager.ReturnToMenu();
            });
        }
    }

    /// <summary>
    /// Matches each result to its pending event by eventId; an id not in pendingEvents throws on
    /// lookup. A successful result calls Executed, a failed one Revert, both with the server's
    /// additional data, and the event then leaves the pending map. Afterwards PushAllEvents is
    /// called on another manager held by GameMaster.
    /// </summary>
    void ProcessCompletedEvents(PlayFabEventResult[] _results)
    {
        for (int i = 0; i < _results.Length; i++)
        {
            PlayFabEventResult _result = _results[i];
            PlayFabEvent _directEvent = pendingEvents[_results[i].eventId];

            if (_result.success)
            {
                _directEvent.Executed(_result.additionalData);
            }
            else
            {
                _directEvent.Revert(_result.additionalData);
            }

            pendingEvents.Remove(_directEvent.eventId);
        }

        GameMaster.SwrveManager.PushAllEvents();
    }
    #endregion

    #region Custom Player Data
    /// <summary>
    /// Sends no parameters; the handler returns the calling player's friend list.
    /// </summary>
    public void GetFriendIds(Action<PlayFabFriendsListResult> _success, Action<HatchiPlayFabError> _failed)
    {
        ExecuteCloudScriptRequest request = MakeHatchiCloudScriptRequest(
            "GetCurrentPlayersFriendsListHandler",
            null);
        ExecuteHatchiCloudScript<PlayFabFriendsListResult>(request, _success, _failed);
    }

    /// <summary>
    /// The request is built with null parameters and the dictionary is assigned afterwards, which
    /// sends the same request as passing it directly.
    /// </summary>
    public void SendGift(string _playerId, Action<SendGiftResult> _success, Action<HatchiPlayFabError> _failed)
    {
        ExecuteCloudScriptRequest request = MakeHatchiCloudScriptRequest(
            "SendGiftHandler",
            null);
        request.FunctionParameter = new Dictionary<string, string>
        {
            { "dataVersion",dataVersion },
            { "playerId",_playerId },
        };

        ExecuteHatchiCloudScript<SendGiftResult>(request, _success, _failed);
    }

    /// <summary>
    /// Asks for another player's profile by PlayFab id, along with the data version.
    /// </summary>
    public void GetProfileDetails(string _playFabId, Action<GetProfileDetailsResult> _success, Action<HatchiPlayFabError> _failed)
    {
        ExecuteCloudScriptRequest request = MakeHatchiCloudScriptRequest(
            "GetPlayerProfileHandler",
            null);
        request.FunctionParameter = new Dictionary<string, string>
        {
            { "playFabId",_playFabId },
            { "dataVersion", dataVersion },
        };

        ExecuteHatchiCloudScript<GetProfileDetailsResult>(request, _success, _failed);
    }
    
    /// <summary>
    /// The sticker type is sent as its integer value, together with the id of the player whose wall
    /// receives it.
    /// </summary>
    public void AddStickerToWall(StickerTypes _sticker, string _wallPlayerId, Action<AddStickerToWallResult> _success, Action<HatchiPlayFabError> _failed)
    {
        ExecuteCloudScriptRequest request = MakeHatchiCloudScriptRequest(
            "AddStickerToWallHandler",
            null);
        request.FunctionParameter = new Dictionary<string, string>
        {
            { "dataVersion",dataVersion },
            { "stickerType",((int)_sticker).ToString() },
            { "playerId",_wallPlayerId },
        };

        ExecuteHatchiCloudScript<AddStickerToWallResult>(request, _success, _failed);
    }
    
    /// <summary>
    /// Sends the favourite as given, with the data version.
    /// </summary>
    public void SetFavoriteHatchimal(string _favoriteHatchimal, Action<SetFavoriteHatchimalResult> _success, Action<HatchiPlayFabError> _failed)
    {
        ExecuteCloudScriptRequest request = MakeHatchiCloudScriptRequest(
            "SetFavoriteHatchimalHandler",
            null);
        request.FunctionParameter = new Dictionary<string, string>
        {
            { "dataVersion",dataVersion },
            { "favoriteHatchimal",_favoriteHatchimal },
        };

        ExecuteHatchiCloudScript<SetFavoriteHatchimalResult>(request, _success, _failed);
    }

    /// <summary>
    /// The theme is sent as its integer value.
    /// </summary>
    public void SetFavoriteTheme(ThemeTypes _theme, Action<SetFavoriteThemeResult> _success, Action<HatchiPlayFabError> _failed)
    {
        ExecuteCloudScriptRequest request = MakeHatchiCloudScriptRequest(
            "SetFavoriteThemeHandler",
            null);
        request.FunctionParameter = new Dictionary<string, string>
        {
            { "dataVersion",dataVersion },
            { "favoriteTheme",((int)_theme).ToString() },
        };

        ExecuteHatchiCloudScript<SetFavoriteThemeResult>(request, _success, _failed);
    }

    /// <summary>
    /// Sends the gift message id as a string.
    /// </summary>
    public void OpenGift(int _msgId, Action<OpenGiftResult> _success, Action<HatchiPlayFabError> _failed)
    {
        ExecuteCloudScriptRequest request = MakeHatchiCloudScriptRequest(
            "OpenGiftHandler",
            null);
        request.FunctionParameter = new Dictionary<string, string>
        {
            { "dataVersion",dataVersion },
            { "msgId",_msgId.ToString() },
        };

        ExecuteHatchiCloudScript<OpenGiftResult>(request, _success, _failed);
    }

    /// <summary>
    /// Sends only the data version; the handler decides the reward.
    /// </summary>
    public void ClaimDailyReward(Action<ClaimDailyRewardResult> _success, Action<HatchiPlayFabError> _failed)
    {
        ExecuteCloudScriptRequest request = MakeHatchiCloudScriptRequest(
            "ClaimDailyRewardHandler",
                null);
        request.FunctionParameter = new Dictionary<string, string>
        {
            { "dataVersion",dataVersion },
        };

        ExecuteHatchiCloudScript<ClaimDailyRewardResult>(request, _success, _failed);
    }
    #endregion
}
