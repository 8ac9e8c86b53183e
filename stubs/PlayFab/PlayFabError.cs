// Stand-in for the PlayFab client SDK: the error a failed call answers with, and the error codes the server stand-in uses.
namespace PlayFab
{
    /// <summary>The PlayFab numbers of the codes the server stand-in returns.</summary>
    public enum PlayFabErrorCode
    {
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
    }

    public class PlayFabError
    {
        public PlayFabErrorCode Error;
        public string ErrorMessage;

        public PlayFabError(PlayFabErrorCode _error, string _message)
        {
            Error = _error;
            ErrorMessage = _message;
        }

        public string GenerateErrorReport()
        {
            return "PlayFab error " + (int)Error + " (" + Error + "): " + ErrorMessage;
        }
    }
}
