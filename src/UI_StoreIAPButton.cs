using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Store button for a real-money product. The product id is also its catalog item id, so the
/// button shows that item and buys it through the store's real-money purchase; the cost is the
/// store's localised price. A product with an end time shows a countdown to it.
/// </summary>
public class UI_StoreIAPButton : UI_StoreButton
{
  public class StoreIAPButtonInitData : ButtonInitData
  {
    public IAPData IAPData;
    public DateTime? EndTime;

    public StoreIAPButtonInitData(InventoryItem _item, ItemData _data, PlacementItem _placementItem, IAPData _iapData, DateTime? _endTime)
      : base(_item, _data, _placementItem)
    {
      IAPData = _iapData;
      EndTime = _endTime;
    }
  }

  [Header("Button Info - StoreIAPButton"), SerializeField]
  private GameObject countdownRoot = null;
  [SerializeField]
  private Text countdownText = null;

  private DateTime? endTime = null;

  public override void Init(ButtonInitData _data)
  {
    StoreIAPButtonInitData data = (StoreIAPButtonInitData)_data;
    ItemData productItem = GameMaster.InventoryManager.GetItemDefaults(data.IAPData.id);

    base.Init(new ButtonInitData(data.Item, productItem, data.PlacementItem));

    if (productItem != null)
    {
      itemCost.text = GameMaster.IAPManager.GetCostText(data.IAPData.id);
    }

    endTime = data.EndTime;
    if (countdownRoot)
    {
      countdownRoot.SetActive(endTime.HasValue);
    }
    UpdateCountdown();
  }

  void Update()
  {
    UpdateCountdown();
  }

  private void UpdateCountdown()
  {
    if (!endTime.HasValue || !countdownText)
    {
      return;
    }

    TimeSpan left = endTime.Value - PlayFabManager.ServerNowTime;
    if (left < TimeSpan.Zero)
    {
      left = TimeSpan.Zero;
    }
    countdownText.text = string.Format("{0}:{1:00}:{2:00}", (int)left.TotalHours, left.Minutes, left.Seconds);
  }
}
