/*
 * Keeps a list of currency amounts in which Add merges into an existing entry for that currency,
 * found by GetCost's linear scan.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class MoneyValueCollection
{
    public List<MoneyValuePair> data = new List<MoneyValuePair>();

    public void Add(Currency _type, int _amount)
    {
        int index = -1;
        var cost = this.GetCost(_type, out index);
        if (false == cost.HasValue)
        {
            this.data.Add(new MoneyValuePair() { amount = _amount, currencyType = _type});
        }
        else
        {
            // A match was found at index, so the amount accumulates rather than adding a second
            // entry for the currency.
            this.data[index].amount += _amount;
        }
    }
    
    public int? GetCost(Currency _type)
    {
        var index = -1;
        return this.GetCost(_type, out index);
    }

    public int? GetCost(Currency _type, out int _index)
    {
        for (var i = 0; i < this.data.Count; i++)
        {
            if (this.data[i].currencyType == _type)
            {
                _index = i;
                return this.data[i].amount;
            }
        }
        
        // No match, including an empty list, gives null and index -1, which Add treats as a new
        // currency.
        _index = -1;
        return null;
    }
}
