using UnityEngine;

/// <summary>
/// Inspector hint: draw a [Flags] enum field as a multi-select mask.
/// </summary>
public class EnumFlagsAttribute : PropertyAttribute
{
}
