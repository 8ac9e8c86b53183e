/*
 * Holds a reward bundle of XP, coins, gems and PlayFab item instances. It can be cast to a
 * RewardRequest that carries the item IDs instead of the instances. It can also be granted to the
 * player, either as UI flyouts launched from a screen position or as direct currency and XP
 * additions. Items go to the inventory in both cases.
 */
using PlayFab.ClientModels;
using System.Collections.Generic;
using UnityEngine;
[System.Serializable]
public class RewardResult
{
    public int xp;
    public int coins;
    public int gems;
    public List<ItemInstance> items = new List<ItemInstance>();

    /// <summary>
    /// Copies the three amounts and keeps only each item's ItemId, so three item instances give
    /// three IDs in the request.
    /// </summary>
    public static explicit operator RewardRequest(RewardResult _result)
    {
        RewardRequest request = new RewardRequest();

        request.xp = _result.xp;
        request.coins = _result.coins;
        request.gems = _result.gems;

        for (int i = 0; i < _result.items.Count; i++)
        {
            request.items.Add(_result.items[i].ItemId);
        }

        return request;
    }

    public void AddItemsToAccount(Vector3? _flyoutPos = null)
    {
        // A given position sends the currencies through animated flyouts instead of adding them
        // directly. Amounts of zero or less are skipped in both branches.
        if (_flyoutPos != null)
        {
            if (coins > 0)
            {
                // Each grant, flyout or direct, uses the PlayFabIgnored reason.
                UIMaster.CurrencyFlyoutManager.StartFlyoutFromUIPos(UI_CurrencyFlyoutManager.FlyoutTypes.Coins, (Vector3)_flyoutPos, coins, coins, CurrencyManager.CurrencyModifyReasons.PlayFabIgnored);
            }

            if (gems > 0)
            {
                UIMaster.CurrencyFlyoutManager.StartFlyoutFromUIPos(UI_CurrencyFlyoutManager.FlyoutTypes.Gems, (Vector3)_flyoutPos, gems, gems, CurrencyManager.CurrencyModifyReasons.PlayFabIgnored);
            }

            if (xp > 0)
            {
                UIMaster.CurrencyFlyoutManager.StartFlyoutFromUIPos(UI_CurrencyFlyoutManager.FlyoutTypes.XP, (Vector3)_flyoutPos, xp, xp, CurrencyManager.CurrencyModifyReasons.PlayFabIgnored);
            }
        }
        else
        {
            if (coins > 0)
            {
                CurrencyManager.AddItem(Currency.Coins, CurrencyManager.CurrencyModifyReasons.PlayFabIgnored, coins);
            }

            if (gems > 0)
            {
                CurrencyManager.AddItem(Currency.Gems, CurrencyManager.CurrencyModifyReasons.PlayFabIgnored, gems);
            }

            if (xp > 0)
            {
                GameMaster.PlayerProfileManager.AddXP(xp, CurrencyManager.CurrencyModifyReasons.PlayFabIgnored);
            }
        }

        // Every list entry is added with quantity 1, whichever branch ran above, so repeated items
        // are added once per entry.
        for (int i = 0; i < items.Count; i++)
        {
           GameMaster.InventoryManager.AddedFromPlayFab(items[i], 1);
        }
    }
}
