/*
 * Inventory button that begins dragging an item into the scene when pressed. Init hides the button
 * when it has no inventory instance and disables it when a Character with that instance id is
 * already placed. Pickup does nothing while the placement manager holds a touched item. Otherwise
 * it notifies listeners, then either spawns a placement item through the manager for the current
 * environment and hands it to the placement manager to carry, or shows a popup giving the reason
 * it cannot spawn. SetState switches the icon and background scale between idle and dragging, and
 * DroppedBackIn returns the button to idle.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_DraggableButton : UI_ButtonBase
{
    public enum States
    {
        Idle,
        BeingDragged
    }

    [Header("DraggableButton Specific")]
    [SerializeField] private CanvasGroup mainCanvasGroup = null;

    [Header("Tuning")]
    [SerializeField] private Vector3 bgScaleWhileDragging = new Vector3(0.6f, 0.6f, 0.6f);
    /// <summary>
    /// Scaled to bgScaleWhileDragging while dragging and reset in Idle; SetState uses it without a
    /// null check, so it must be assigned.
    /// </summary>
    [SerializeField] protected Transform bgContainer = null;

    protected States state = States.Idle;

    /// <summary>
    /// Backed by the CanvasGroup: a missing group reads as non-interactable, so OnPointerDown
    /// ignores presses. Disabling also drops alpha to 0.5 as a visual cue.
    /// </summary>
    public override bool Interactable 
    {
        get
        {
            return mainCanvasGroup != null && mainCanvasGroup.interactable;
        }
        set
        {
            mainCanvasGroup.interactable = value;
            mainCanvasGroup.alpha = value ? 1 : 0.5f;
        }
    }

    public override void Init(ButtonInitData _data)
    {
        base.Init(_data);

        // Going to Idle first makes a reused button visible with its icon shown and scale reset
        // before the run-out check may hide it. It also clears the placementItem that base Init
        // stored.
        SetState(States.Idle);

        // Check for run-out
        if (invItem == null)
        {
            // The button stays hidden until SetState(Idle) runs again, which reactivates the
            // GameObject.
            gameObject.SetActive(false);
            return;
        }

        // Check for a Character being already placed.
        // Only 1 instance of a Character can be in the scene at once.
        if (invItem.ItemInfo.ItemClass == ItemTypes.Character &&
            GameMaster.PlacementManager.IsItemPlaced(invItem.InstanceId_Hash))
        {
            Interactable = false;
        }
        else
        {
            Interactable = true;
        }
    }

    public override void Pickup()
    {
        if (GameMaster.PlacementManager.TouchedPlacementItem != null)
        {
            // Already dragging something
            return;
        }

        base.Pickup();

        // Spawn it
        PlacementItem pItem = placementItem;

        // If this is a non-stacking item then the Inventory wont have a reference,
        // spawn one now and use it.
        if (pItem == null)
        {
            // A spawn is attempted only when no placement item is stored; with one stored, Pickup
            // ends after notifying listeners.
            switch(GameMaster.PlacementManager.CanSpawnItem(itemData))
            {
                case CantPlaceReason.None:
                    {
                        // Spawn it
                        pItem = SpawnItem(invItem);
                        // Pick it up and move it about
                        GameMaster.PlacementManager.PickupItem(pItem);
                        // Set the dragging sprite to be the item in the inventory
                        if (pItem.Upgrader == null)
                            UIMaster.InvSelection.SetDraggingIconSprite(invItem);
                        else
                            UIMaster.InvSelection.SetDraggingIconSprite(invItem, pItem.Upgrader.CurrentLevel);
                        // Keeping the spawned item makes a second press skip spawning until
                        // SetState(Idle) clears it.
                        placementItem = pItem;
                        SetState(States.BeingDragged);
                    }
                    break;
                case CantPlaceReason.MaxHouses:
                    {
                        var p = new Popup.PopupInfo()
                        {
                            popupId = Popup.PopupIDs.Default,
                            messageLabelsID = LocIDs.Placement_MaxBuildings,
                            messageSubstrings = new string[] { GameMaster.PlacementManagerLandscape.MaxBuildingCount.ToString() },
                        };
                        UIMaster.PopupManager.PopupOrQueue(p);
                    }
                    break;
                case CantPlaceReason.Full:
                    {
                        var p = new Popup.PopupInfo()
                        {
                            popupId = Popup.PopupIDs.Default,
                            titleLabelsID = LocIDs.Popup_HouseFull_Title,
                            messageLabelsID = LocIDs.Popup_HouseFull_Body
                        };
                        UIMaster.PopupManager.PopupOrQueue(p);
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Picks the spawner by the current environment. Outdoor spawns pass 0, nullGridPos and no
    /// flags; any other environment type returns null.
    /// </summary>
    protected PlacementItem SpawnItem(InventoryItem _itemSpawnData)
    {
        // Choose the correct manager type to spawn in the item
        switch(GameMaster.PlacementManager.CurrentEnvironmentType)
        {
            case EnvironmentTypes.Indoor:
                {
                    return GameMaster.PlacementManagerIndoor.SpawnItemIndoor(_itemSpawnData);
                }
            case EnvironmentTypes.Outdoor:
                {
                    return GameMaster.PlacementManagerLandscape.SpawnItemOutdoor(_itemSpawnData, 0, PlacementItemLandscape.nullGridPos, PlacementItem.ItemFlags.None);
                }
        }
        return null;
    }

    public virtual void SetState(States _state)
    {
        state = _state;

        switch(state)
        {
            case States.Idle:
                {
                    icon.gameObject.SetActive(true);
                    if(!gameObject.activeSelf)
                        gameObject.SetActive(true);
                    // Idle also forgets placementItem, so the next Pickup spawns a fresh item.
                    bgContainer.localScale = MeldaRia.Consts.Vec3One;
                    placementItem = null;
                }
                break;

            case States.BeingDragged:
                {
                    icon.gameObject.SetActive(false);
                    bgContainer.localScale = bgScaleWhileDragging;
                }
                break;

            default:
                // Reached only by an enum value with no case above.
                throw new UnityException("Unhandled State " + state);
        }
    }

    public void DroppedBackIn()
    {
        SetState(States.Idle);
    }
}
