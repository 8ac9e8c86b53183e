using PlayFab.ClientModels;

/// <summary>
/// A failed PlayFab call or CloudScript refusal, as the game handles and shows it. ErrorCode is a
/// field because PlayFabManager parses into it with Enum.TryParse(..., out ErrorCode).
/// </summary>
public class HatchiPlayFabError
{
    public HatchiPlayFabErrorCodes ErrorCode;

    public string ErrorMessage;

    public ErrorCategory Category;

    /// <summary>Set when a CloudScript function threw.</summary>
    public ExecuteCloudScriptResult CloudScriptResult;

    /// <summary>The CloudScript stack trace, when a CloudScript function threw.</summary>
    public string Callstack;
}
