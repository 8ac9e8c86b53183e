/*
 * Enumerates the two Helpshift authentication failure reasons: missing or invalid token.
 */
namespace Helpshift
{
    public enum HelpshiftAuthFailureReason
    {
        AUTH_TOKEN_NOT_PROVIDED = 0,
        INVALID_AUTH_TOKEN = 1,
    }
}
