/*
 * A wall or floor papering item. Its child objects are hidden, and it previews a paper of its type
 * on the room. While dragged, the preview is removed when the touch moves over inventory UI or
 * misses the target surfaces, and restored when it returns to the world. Dropping it applies the
 * preview only if this item is still the one previewed. Sending it back to the inventory reverts
 * that preview.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlacementItemIndoorPolyvinylChloride : PlacementItemIndoor {

	[Header("Papering")]
    [SerializeField] PaperingTypes paperType;

    [Header("Material")]
    [SerializeField] protected Material artMaterial;
    [SerializeField] protected Color aoColor = Color.black;
    public Material material { get { return artMaterial; } }
    public Color AOColor { get { return aoColor; } }

    protected override ItemFlags GetDefaultFlags()
    {
        return base.GetDefaultFlags();
    }

    public override void Init(Dictionary<string, string> _data, bool _fromLoad = false)
    {
        base.Init(_data, _fromLoad);

        //only display wall/floor interior
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
    }

    public override void StartWorld()
    {
        base.StartWorld();
        GameMaster.PlacementManagerIndoor.PreviewPaper(paperType, this);
    }

    protected override void OnDropped(DropResult _result)
    {
        if (GameMaster.PlacementManagerIndoor.GetPreviewPaper(paperType) == this)
        {
            GameMaster.PlacementManagerIndoor.ApplyPreviewPaper(paperType);
        }

        base.OnDropped(_result);
    }

    public override void PutBackInInventory()
    {
        if (GameMaster.PlacementManagerIndoor.GetPreviewPaper(paperType) == this)
        {
            GameMaster.PlacementManagerIndoor.RevertPreviewPaper(paperType);
        }

        base.PutBackInInventory();
    }
    
    public override void UpdateMovement(Vector3 _screenPos, Ray _screenToWorldRay, float _rayDistance)
    {
        // The world is raycast only when the touch isn't on an inventory area.
        UI_InvSelection.InventoryTouchTypes touchTypeResult = BuildMenu.GetTouchedPositionType();

        //check the world to check where even in world = touched
        if (touchTypeResult == UI_InvSelection.InventoryTouchTypes.None && Physics.Raycast(_screenToWorldRay, out raycastHit, _rayDistance, TargetLayerMask))
        {
            //check if previous coming from inv, re-preview paper
            if (draggedOutOfWorld && GameMaster.PlacementManagerIndoor.GetPreviewPaper(paperType) != this)
            {
                GameMaster.PlacementManagerIndoor.PreviewPaper(paperType, this);
                Debug.Log(artMaterial);

            }

            SetVisibilityType(VisibilityTypes.Art3D);
            draggedOutOfWorld = false;
        }
        else
        {
            //check if previous coming from world, remove paper
            if (!draggedOutOfWorld && GameMaster.PlacementManagerIndoor.GetPreviewPaper(paperType) == this)
            {
                GameMaster.PlacementManagerIndoor.RevertPreviewPaper(paperType);
                Debug.Log("Remove Art Paper");
            }

            SetVisibilityType(VisibilityTypes.ButtonIcon);
            draggedOutOfWorld = true;
        }

        // The dragging icon is positioned every update, whichever side the touch is on.
        UIMaster.InvSelection.UpdateDraggingIconPos(_screenPos, touchTypeResult);
    }
}
