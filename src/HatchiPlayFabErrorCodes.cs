/// <summary>
/// Error codes the game handles: the PlayFabErrorCode values (same names and numbers, so a
/// PlayFabErrorCode casts straight across) and the game's own codes, which CloudScript names in
/// its "hErr" answer. The number is shown to the player in generic error messages.
/// </summary>
public enum HatchiPlayFabErrorCodes
{
    // PlayFab's codes.
    Success = 0,
    InvalidParams = 1000,
    AccountNotFound = 1001,
    InvalidUsernameOrPassword = 1003,
    UsernameNotAvailable = 1009,
    InvalidReceipt = 1021,
    ItemNotFound = 1047,
    ItemNotOwned = 1048,
    InsufficientFunds = 1059,
    NoRemainingUses = 1062,
    NotAuthenticated = 1074,
    NotAuthorized = 1089,
    ServiceUnavailable = 1123,

    // The game's own codes, clear of PlayFab's range.
    CodeInvalid = 10001,
    CodeAlreadyClaimed = 10002,
    TooManyRetries = 10003,
    DuplicateFriendRequest = 10004,
    MaintenenceInProgress = 10005,
    UnsupportedVersion = 10006,
}
