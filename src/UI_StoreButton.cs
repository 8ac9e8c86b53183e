/*
 * A paged store cell that shows an item's cost, currency icon and level lock, and forwards clicks
 * to the store screen's purchase flow. Init fills the display from the base class's itemData, and
 * the click listener added in Awake calls Purchase.
 */
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UI_StoreButton : UI_ButtonBase
{
  [Header("Button Info - StoreButton"), SerializeField]
  protected GameObject costRoot = null;
  [SerializeField]
  protected TextMeshProUGUI itemCost = null;
  [SerializeField]
  protected Button previewButton = null;
  [SerializeField]
  protected Image purchaseTypeIcon = null;

  [Header("Locking - StoreButton"), SerializeField]
  protected GameObject lockedRoot = null;
  [SerializeField]
  protected Text lockedLevelRestriction = null;
  [SerializeField]
  protected Color lockedTextColor = default;
  [SerializeField]
  protected Material lockedMaterial = null;
  [SerializeField]
  protected Image bgImage;
  [SerializeField]
  protected Text nameText = null;

  bool locked = false;

  void Awake()
  {
    var b = GetComponent<ButtonWithCooldown>();
    b.onClick.AddListener(() => { Purchase(); });
  }

  public override void Init(ButtonInitData _data)
  {
    base.Init(_data);

    //Show cost text only if we have a cost.
    bool hasSpecifiedCost = itemData != null;
    purchaseTypeIcon.gameObject.SetActive(hasSpecifiedCost);

    if (hasSpecifiedCost)
    {
      purchaseTypeIcon.sprite = CurrencyManager.GetCurrencySprite(itemData.PurchaseType);
      itemCost.text = itemData.ItemValue.ToString();

      var costColour = itemData.CanAfford ? Color.white : Color.red;
      itemCost.color = costColour;

      // The button is locked while the player's level is below the requirement. A locked button
      // greys its icon and background with the locked material, hides the cost and disables the
      // preview button.
      locked = PlayerProfileManager.CurrentLevel < itemData.LevelRestriction;
      lockedRoot.SetActive(locked);
      icon.material = locked ? lockedMaterial : null;
      bgImage.material = locked ? lockedMaterial : null;
      nameText.color = locked ? lockedTextColor : Color.white;

      if (costRoot)
        costRoot.SetActive(!locked);

      previewButton.interactable = !locked;

      // Shows the requirement plus one, so a LevelRestriction of 4 reads 5.
      lockedLevelRestriction.text = (itemData.LevelRestriction + 1).ToString();
    }
  }

  /// <summary>
  /// Purchase the item for this store button
  /// </summary>
  public virtual void Purchase()
  {
    // Presses are ignored while the popups screen is enabled, so no second purchase flow starts
    // behind an open popup.
    if (PanelManager.Instance.IsScreenEnabled(PanelID.Popups))
    {
      return;
    }

    if (itemData != null)
    {
      UIMaster.StoreScreen.PurchaseItemPressed(itemData);
    }
  }
}
