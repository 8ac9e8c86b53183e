/*
 * PlayFab client model enums: the CloudScript revision choice and seven two-letter continent
 * codes.
 */
namespace PlayFab.ClientModels
{
    public enum CloudScriptRevisionOption
    {
        Live = 0,
        Latest = 1,
        Specific = 2,
    }

    public enum ContinentCode
    {
        AF = 0,
        AN = 1,
        AS = 2,
        EU = 3,
        NA = 4,
        OC = 5,
        SA = 6,
    }
}
