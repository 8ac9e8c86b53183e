/*
 * Pairs a currency with an amount, serializable so Unity can store it.
 */
using System;

[Serializable]
public class MoneyValuePair
{
    public Currency currencyType;
    public int amount;
}
