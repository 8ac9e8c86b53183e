/*
 * Holds one filter condition: a FilterSetting key, a reference value and an operator, all set
 * together by SetData. Compare tests an item's value for that key against the reference value
 * using the operator.
 */
using System;
using UnityEngine;

public class ValueComparitor 
{
    public FilterSetting ComparitorKey { get; private set; }
    public IComparable CompareData { get; private set; }
    public ComparisonOperators CompareOperator { get; private set; }
    public bool IsLoose{ get; private set; }

    public ValueComparitor()
    {

    }
    public void SetData(FilterSetting _comparitorKey, IComparable _compareData, ComparisonOperators _compareOperator, bool _isLoose = false)
    {
        ComparitorKey = _comparitorKey;
        CompareData = _compareData;
        CompareOperator = _compareOperator;
        IsLoose = _isLoose;
    }
    public bool Compare(IComparable _compareTo)
    {
        IComparable cmpData = CompareData;
        IComparable cmpTo = _compareTo;

        // The sign gives the item's value relative to CompareData. For example, item 5 against
        // CompareData 3 gives cmpVal > 0, so GreaterThan passes. Both values need compatible
        // types, such as the boxed ints from the filter caches.
        int cmpVal = cmpTo.CompareTo(cmpData);

        switch (CompareOperator)
        {
            case ComparisonOperators.Equals:
                return cmpVal == 0;
            case ComparisonOperators.GreaterThan:
                return cmpVal > 0;
            case ComparisonOperators.GreaterThanEqual:
                return cmpVal >= 0;
            case ComparisonOperators.LessThan:
                return cmpVal < 0;
            case ComparisonOperators.LessThanEqual:
                return cmpVal <= 0;
            case ComparisonOperators.NotEqual:
                return cmpVal != 0;
            case ComparisonOperators.ContainsFlag:
                // Needs both values to be boxed ints. Passes when every bit of the item value is
                // set in CompareData and neither is zero. For example, with CompareData 6, item 2
                // passes and item 1 fails.
                return cmpData == cmpTo || (int)cmpTo != 0 && (int)cmpData != 0 && ((int)cmpData & (int)cmpTo) == (int)cmpTo;
        }

        // Any operator not listed above yields false.
        return false;
    }
}
