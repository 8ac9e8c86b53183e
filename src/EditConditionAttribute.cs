using UnityEngine;

/// <summary>
/// Inspector hint: the field can only be edited while the named bool member is true.
/// </summary>
public class EditConditionAttribute : PropertyAttribute
{
    public readonly string conditionName;

    public EditConditionAttribute(string _conditionName)
    {
        conditionName = _conditionName;
    }
}
