using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Server;
using UnityEngine;

/// <summary>
/// The steps of the social, code and debug tests on the Base scene's screens: a code typed on
/// the keypad, and the other player's client, for friends and gifts.
/// </summary>
public static class SocialScene
{
    /// <summary>Opens the keypad, types a code on it, one key a character, and scans it.</summary>
    public static void EnterCode(UI_CodeScanning _scanning, string _code)
    {
        _scanning.OnEnterManuallyButtonPressed();
        foreach (char c in _code)
            _scanning.AddCharacter(c.ToString());
        Scene.Get<SuperButton>(_scanning, "enterManuallyConfirmButton").onClick.Invoke();
        EngineHost.Run(0.5f);
    }

    // ---- the other player ----

    /// <summary>
    /// Another player's world, made as the client makes one (RegisterPlayFabUser), then the test's
    /// player signed in again. Returns the new player as the server holds it.
    /// </summary>
    public static ServerPlayer OtherPlayer(string _name)
    {
        PlayFabManager.PlayFabLoginDetails me = GameMaster.PlayFabManager.LoginDetails;
        PlayFabClientAPI.RegisterPlayFabUser(new RegisterPlayFabUserRequest { Username = "W-" + _name, Password = me.password, DisplayName = _name }, null, null);
        EngineHost.Step();
        SignIn(me.worldId, me.password);
        return PlayFabServerStandIn.FindPlayer("W-" + _name);
    }

    /// <summary>
    /// The other player's client calls a CloudScript function (as PlayFabManager sends them), then
    /// the test's player is signed in again.
    /// </summary>
    public static void CallAs(ServerPlayer _other, string _function, Dictionary<string, string> _parameters)
    {
        PlayFabManager.PlayFabLoginDetails me = GameMaster.PlayFabManager.LoginDetails;
        SignIn(_other.WorldId, _other.Password);
        PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest { FunctionName = _function, FunctionParameter = _parameters }, null, null);
        EngineHost.Step();
        SignIn(me.worldId, me.password);
    }

    /// <summary>The other player asks to be friends, and the test's player's game accepts with their code.</summary>
    public static void BecomeFriends(ServerPlayer _other)
    {
        CallAs(_other, "FindFriendCodeHandler", new Dictionary<string, string> { { "code", PlayerDataManager.HatchPlayerData.miscData.friendCode } });
        GameMaster.PlayFabManager.ValidateFriendCode(_other.Misc.friendCode, null, null);
        EngineHost.Step();
    }

    static void SignIn(string _worldId, string _password)
    {
        PlayFabClientAPI.LoginWithPlayFab(new LoginWithPlayFabRequest { Username = _worldId, Password = _password }, null, null);
        EngineHost.Step();
    }
}
