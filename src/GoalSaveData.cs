/*
 * Serializable record pairing a unique id and goal id with a count.
 */
using System;

[Serializable]
public class GoalSaveData
{
    public string uniqueId;
    public string goalId;
    public int currentAmount;
}
