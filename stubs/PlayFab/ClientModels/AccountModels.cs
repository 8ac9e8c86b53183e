// Stand-in for the PlayFab client SDK: login, account, player data and statistics models (only the members src/ uses).
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    public class LoginWithPlayFabRequest
    {
        public string Username;
        public string Password;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class LoginResult
    {
        public string PlayFabId;
        public GetPlayerCombinedInfoResultPayload InfoResultPayload;
    }

    public class RegisterPlayFabUserRequest
    {
        public string Username;
        public string Password;
        public string DisplayName;
        public bool? RequireBothUsernameAndEmail;
    }

    /// <summary>
    /// Has no members here, while the SDK's result carries the new account's PlayFabId and session
    /// ticket.
    /// </summary>
    public class RegisterPlayFabUserResult
    {
    }

    public class GetPlayerCombinedInfoRequestParams
    {
        public bool GetPlayerProfile;
        public bool GetUserAccountInfo;
        public bool GetUserReadOnlyData;
    }

    public class GetPlayerCombinedInfoResultPayload
    {
        public PlayerProfileModel PlayerProfile;
        public List<StatisticValue> PlayerStatistics;
        public Dictionary<string, string> TitleData;
        public Dictionary<string, UserDataRecord> UserData;
        public List<ItemInstance> UserInventory;
        public Dictionary<string, UserDataRecord> UserReadOnlyData;
        public Dictionary<string, int> UserVirtualCurrency;
    }

    public class PlayerProfileModel
    {
        public string PlayerId;
        public string DisplayName;
        public List<StatisticModel> Statistics;
    }

    public class StatisticModel
    {
        public string Name;
        public int Value;
        public int Version;
    }

    public class StatisticValue
    {
        public string StatisticName;
        public int Value;
        public uint Version;
    }

    public class UserDataRecord
    {
        public string Value;
    }

    public class UpdateUserDataRequest
    {
        public Dictionary<string, string> Data;
    }

    /// <summary>
    /// Has no members here, while the SDK's result reports the user data's DataVersion after the
    /// update.
    /// </summary>
    public class UpdateUserDataResult
    {
    }

    public class GetUserDataRequest
    {
        public List<string> Keys;
        public string PlayFabId;
    }

    public class GetUserDataResult
    {
        public Dictionary<string, UserDataRecord> Data;
    }

    public class FriendInfo
    {
        public string FriendPlayFabId;
        public string TitleDisplayName;
        public PlayerProfileModel Profile;
    }
}
