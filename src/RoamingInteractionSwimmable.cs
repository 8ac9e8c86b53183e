/// <summary>
/// The interaction object of a pond: roamers that come within SwimDistanceThreshold of it swim.
/// </summary>
public class RoamingInteractionSwimmable : RoamingInteractionObject
{
    /// <summary>
    /// Only takes effect below the character database's interaction threshold, inside which the
    /// swim distance is checked.
    /// </summary>
    public const float SwimDistanceThreshold = 1.5f;

    public override bool SwimmableObject
    {
        get { return true; }
    }
}
