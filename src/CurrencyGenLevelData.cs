using System;

[Serializable]
public class CurrencyGenLevelData
{
    public int MaxHoldAmount;
    /// <summary>
    /// Currency generated per minute.
    /// </summary>
    public float GenerateValue;
    public int GenPerInteract;
}
