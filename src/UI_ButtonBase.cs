/*
 * Inventory button that shows an item's icon, name, rarity, theme and unplaced stack count, and
 * reports pointer presses to listeners. Init copies the item and data from a ButtonInitData, fills
 * whichever optional widgets are assigned, and records the placement item. Refresh later re-reads
 * the amount, theme icon and new-item marker from the stored references. A press goes through
 * Interactable to Pickup, which invokes OnClickedEvent and then recounts the amount. Init must run
 * before Refresh or Pickup, since both work from what Init stored.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UI_ButtonBase : MonoBehaviour, IPointerDownHandler
{
    /// <summary>
    /// Bundles everything Init needs; PlacementItem defaults to null when the caller has no placed
    /// instance to attach.
    /// </summary>
    public class ButtonInitData
    {
        public ItemData Data;
        public InventoryItem Item;
        public PlacementItem PlacementItem;

        public ButtonInitData(InventoryItem _item, ItemData _data, PlacementItem _placementItem = null)
        {
            Data = _data;
            Item = _item;
            PlacementItem = _placementItem;
        }
    }

    /// <summary>
    /// Callback signature for OnClickedEvent and OnDroppedEvent; the pressed button is passed so
    /// one handler can serve many buttons.
    /// </summary>
    public delegate void OnClicked(UI_ButtonBase _button);

    [Header("Hierarchy - Common")]
    [SerializeField] protected Image icon = null;
    [SerializeField] protected UILocLabelBase nameLabel = null;
    [SerializeField] protected GameObject amountHierarchy = null;
    [SerializeField] protected UILocLabelBase amountLabel = null;
    [SerializeField] protected GameObject themeHierarchy = null;
    [SerializeField] protected Image themeIconImage = null;
    [SerializeField] protected Image rarityImage = null;

    public InventoryItem invItem { get; protected set; } = null;
    public ItemData itemData { get; protected set; } = null;

    /// <summary>
    /// Looked up on the same GameObject in Awake and may be absent, so every use checks it first.
    /// </summary>
    private UI_NewItemNotif newItemNotif;

    /// <summary>
    /// Taken from the init data only when itemData is non-null; otherwise it keeps its previous
    /// value.
    /// </summary>
    protected PlacementItem placementItem = null;

    public OnClicked OnClickedEvent = null;
    public OnClicked OnDroppedEvent = null;

    /// <summary>
    /// Base buttons always report interactable and ignore writes; subclasses override this to gate
    /// OnPointerDown.
    /// </summary>
    public virtual bool Interactable 
    {
        get
        {
            return true;
        }

        set
        {
            // nothing
        }
    }

    private void Awake()
    {
        newItemNotif = GetComponent<UI_NewItemNotif>();
    }

    public virtual void Init(ButtonInitData _data)
    {
        invItem = _data.Item;
        itemData = _data.Data;

        // With no item data only the rarity visuals fall back to Common; icon, name, amount and
        // placementItem are left as they were.
        if (itemData != null)
        {
            icon.sprite = ResourceManager.GetIconSprite(PlacementItem.GetIconPath(itemData));

            if (nameLabel != null)
            {
                nameLabel.SetNewLocID(itemData.DisplayName);
            }

            if (rarityImage != null)
            {
                rarityImage.sprite = DataLoader.GlobalResources.GetRaritySprite(itemData.Rarity);
            }

            if (themeIconImage != null)
            {
                themeIconImage.color = DataLoader.GlobalResources.GetRarityTint(itemData.Rarity);
            }

            placementItem = _data.PlacementItem;

            UpdateAmount();

            if (themeHierarchy != null)
            {
                // Characters hide the theme banner; other item classes get their theme icon set
                // before the banner is shown.
                if (itemData.ItemClass == ItemTypes.Character)
                {
                    themeHierarchy.SetActive(false);
                }
                else
                {
                    SetThemeBanner(itemData.Theme);
                    themeHierarchy.SetActive(true);
                }
            }
        }
        else
        {
            if (themeIconImage != null)
            {
                themeIconImage.color = DataLoader.GlobalResources.GetRarityTint(RarityTypes.Common);
            }
            if (rarityImage != null)
            {
                rarityImage.sprite = DataLoader.GlobalResources.GetRaritySprite(RarityTypes.Common);
            }
        }

        if (newItemNotif)
        {
            // A button with no inventory instance never shows the new marker.
            newItemNotif.ShowNotif(invItem != null ? invItem.IsNew : false);
        }
    }

    public virtual void Refresh()
    {
        // Refresh does not reload icon, name or rarity; it updates only the unplaced count, theme
        // icon and new marker.
        if (itemData != null)
        {
            UpdateAmount();
            SetThemeBanner(itemData.Theme);
        }

        if (newItemNotif)
        {
            newItemNotif.ShowNotif(invItem != null ? invItem.IsNew : false);
        }
    }

    /// <summary>
    /// Returns the unplaced count, or 0 when there is no instance or no amount widget. The label
    /// shows only for stackable, limited items: a stack with 5 unplaced shows "5", while an
    /// unlimited resource hides the label but still returns its count.
    /// </summary>
    public int UpdateAmount()
    {
        if(invItem == null)
            return 0;

        if (!amountHierarchy)
            return 0;

        if(invItem.ItemInfo.IsStackable && !invItem.ItemInfo.IsUnlimitedResource)
        {
            amountHierarchy.SetActive(true);
            amountLabel.SetTextDirectly(invItem.AmountUnplaced.ToString());
        }
        else
        {
            amountHierarchy.SetActive(false);
        }

        return invItem.AmountUnplaced;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (Interactable)
        {
            Pickup();
        }
    }

    public virtual void Pickup()
    {
        // Listeners run before UpdateAmount, so any change they make to AmountUnplaced appears on
        // the label at once.
        if (OnClickedEvent != null)
            OnClickedEvent(this);

        UpdateAmount();
    }

    public void SetThemeBanner(ThemeTypes _theme)
    {
        // themeIconImage is optional; without it the theme is ignored.
        if (!themeIconImage)
            return;

        themeIconImage.sprite = DataLoader.GlobalResources.GetThemeIcon(_theme);
    }
}
