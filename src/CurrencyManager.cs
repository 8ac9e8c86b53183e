/*
 * Static front end for currency balances that owns one Currencies store. AddItem is the single
 * path for local changes. It applies the amount, advances goals and may raise analytics events for
 * gains, reports most reasons to PlayFabManager, and then passes the new total to the listeners
 * registered through AddEvent. RecievedCurrencyFromPlayFab overwrites coins and gems with server
 * totals and notifies only the currencies that changed. DetermineDifferenceAsReward compares such
 * totals with the local ones before they are applied.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CurrencyManager
{
    #region VARIABLES
    public delegate void ChangeEvent(int newAmount);
    /// <summary>
    /// One delegate chain per currency. A key can remain with a null chain after every handler is
    /// removed, which is why callers invoke it with ?..
    /// </summary>
    public static Dictionary<Currency, ChangeEvent> AmountChangedEvent = new Dictionary<Currency, ChangeEvent>();
    /// <summary>
    /// Created during static initialisation, so balances are loaded from PlayerPrefs the first time
    /// any CurrencyManager member is used.
    /// </summary>
    private static Currencies currencies = new Currencies();

    [System.Serializable]
    public class CurrencySaveData
    {
        public int Coins;
        public int Gems;
    }
    #endregion

    public static Sprite GetCurrencySprite(Currency _type)
    {
        switch (_type)
        {
            case Currency.Coins:
                return DataLoader.GlobalResources.CoinSprite;

            case Currency.Gems:
                return DataLoader.GlobalResources.GemSprite;

            default:
                return null;
        }
    }

    public static Currency CurrencyCodeToType(string _code)
    {
        switch (_code)
        {
            case "CO":
                return Currency.Coins;

            case "GE":
                return Currency.Gems;

            case "RM":
                return Currency.RealMoney;

            // Any unrecognised code, including null, falls back to Currency.Count.
            default:
                return Currency.Count;
        }
    }

    public static string CurrencyTypeToCode(Currency _code)
    {
        switch (_code)
        {
            case Currency.Coins:
                return "CO";

            case Currency.Gems:
                return "GE";

            case Currency.RealMoney:
                return "RM";
        }
        return string.Empty;
    }

    public static string GetCurrencyLocImageID(Currency _code)
    {
        switch (_code)
        {
            case Currency.Coins:
                return "0";

            case Currency.Gems:
                return "1";
        }
        return string.Empty;
    }

    public static string GetLocalisedCurrency(Currency _code)
    {
        switch (_code)
        {
            case Currency.Coins:
                return LocManager.instance.Get(LocIDs.Coins);

            case Currency.Gems:
                return LocManager.instance.Get(LocIDs.Gems);
        }
        return string.Empty;
    }

    /// <summary>
    /// Writes server minus local into the reward: with "CO" at 150 and 100 coins held locally,
    /// coins becomes 50. Both "CO" and "GE" must be present or the lookup throws. This must run
    /// before the server values replace the local ones, or both differences come out zero.
    /// </summary>
    public static void DetermineDifferenceAsReward (Dictionary<string, int> _newValues, ref RewardResult _reward)
    {
        _reward.coins = _newValues["CO"] - GetItemCount(Currency.Coins);
        _reward.gems = _newValues["GE"] - GetItemCount(Currency.Gems);
    }

    public static void AddEvent(Currency _item, ChangeEvent _event)
    {
        if (!AmountChangedEvent.ContainsKey(_item))
        {
            AmountChangedEvent.Add(_item, _event);
        }

        // Removing before adding keeps exactly one copy of the handler. On first registration, Add
        // already stored it, the removal clears it and the addition restores it. Calling AddEvent
        // twice with the same handler still leaves one subscription.
        AmountChangedEvent[_item] -= _event;
        AmountChangedEvent[_item] += _event;
    }

    public static void RemoveEvent(Currency _item, ChangeEvent _event)
    {
        if (AmountChangedEvent.ContainsKey(_item))
        {
            AmountChangedEvent[_item] -= _event;
        }
    }

    public enum CurrencyModifyReasons
    {
        None,
        Debug,
        UpgradeStarted,
        BuildingSpeedUp,
        PlayFabIgnored,
        PurchasePlot,
        BuildingFlyout,
        GoalClaimed,
        RevertEvent,
        UpgradeComplete,
        StorePurchase,
        MinigameFlyout
    };

    public static void AddItem(Currency _item, CurrencyModifyReasons _reason, int _amount, Dictionary<string, string> _customData = null)
    {
        if (!currencies.items.ContainsKey(_item))
        {
            currencies.items.Add(_item, 0);
        }

        currencies.items[_item] += _amount;

        // Goal progress and the collected-currency analytics events apply only to gains. The
        // analytics events fire only for PlayFabIgnored, the same reason that suppresses the
        // PlayFab report below.
        if (_amount > 0)
        {
            Dictionary<string, string> customData = new Dictionary<string, string>()
            {
                { _reason.ToString(), _amount.ToString() }
            };

            switch (_item)
            {
                case Currency.Coins:
                    GoalSystem.ProgressGoals(Goal.GoalTypes.CollectCoins, _amount);

                    if (_reason == CurrencyModifyReasons.PlayFabIgnored)
                    {
                        GameMaster.SwrveManager.SwrveEvent(SwrveManager.SwrveEvents.Coins_Collected, customData);
                    }                 
                    break;

                case Currency.Gems:
                    GoalSystem.ProgressGoals(Goal.GoalTypes.CollectGems, _amount);

                    if (_reason == CurrencyModifyReasons.PlayFabIgnored)
                    {
                        GameMaster.SwrveManager.SwrveEvent(SwrveManager.SwrveEvents.Gems_Collected, customData);
                    }
                    break;
            }
        }

        // RevertEvent changes are also kept out of the PlayFab report.
        if (_reason != CurrencyModifyReasons.PlayFabIgnored && _reason != CurrencyModifyReasons.RevertEvent)
        {
            PlayFabManager.AddEvent(new PlayFabEvent_ModifyCurrency(_amount, _item, _reason, null));
        }

        if (AmountChangedEvent.ContainsKey(_item))
        {
            AmountChangedEvent[_item]?.Invoke(currencies.items[_item]);
        }
    }

    public static bool TrySubtractItem(Currency _item, CurrencyModifyReasons _reason, int _amount)
    {
        // The whole amount must be available: with 30 held, asking for 50 returns false and leaves
        // the balance and listeners untouched.
        if (GetItemCount(_item) >= _amount)
        {
            AddItem(_item, _reason, -_amount);
            return true;
        }

        return false;
    }

    public static int GetItemCount(Currency _item)
    {
        if (!currencies.items.ContainsKey(_item))
        {
            return 0;
        }

        return currencies.items[_item];
    }

    public static void DeleteAll()
    {
        // Clears every PlayerPrefs key, not only currency ones, then rebuilds the store, which
        // reloads every count as zero. Registered listeners are not notified.
        PlayerPrefs.DeleteAll();
        currencies = new Currencies();
    }

    internal static void RecievedCurrencyFromPlayFab(Dictionary<string, int> _result)
    {
        if (_result == null)
        {
            return;
        }

        // Reads coins and gems before overwriting so that only changed currencies fire their
        // listeners. Both "CO" and "GE" must be in the result or the lookup throws.
        int oldCoins = currencies.items[Currency.Coins];
        int oldGems = currencies.items[Currency.Gems];

        currencies.items[Currency.Coins] = _result["CO"];
        currencies.items[Currency.Gems] = _result["GE"];

        if (currencies.items[Currency.Coins] != oldCoins)
        {
            if (AmountChangedEvent.ContainsKey(Currency.Coins))
            {
                AmountChangedEvent[Currency.Coins]?.Invoke(currencies.items[Currency.Coins]);
            }
        }

        if (currencies.items[Currency.Gems] != oldGems)
        {
            if (AmountChangedEvent.ContainsKey(Currency.Gems))
            {
                AmountChangedEvent[Currency.Gems]?.Invoke(currencies.items[Currency.Gems]);
            }
        }
    }
}
