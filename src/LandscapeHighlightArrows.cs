/*
 * Shows four arrows and a tiled grid around the item being placed, sized to its footprint and
 * tinted by SetState. Init must run once, with the owning manager, before anything else. AttachTo
 * parents the object to an item and lays out the arrows, and Detach parents it back to the manager
 * and hides it.
 */
using UnityEngine;

public class LandscapeHighlightArrows : MonoBehaviour
{
    public enum States
    {
        Normal,
        Blocked,
    }

    /// <summary>
    /// These are slot indexes into the arrows array, so the serialized order must be left, right,
    /// up, down.
    /// </summary>
    private const int arrowLeft = 0;
    private const int arrowRight = 1;
    private const int arrowUp = 2;
    private const int arrowDown = 3;

    [SerializeField] private Color placementClearColor = Color.white;
    [SerializeField] private Color placementBlockedColor = Color.red;
    [SerializeField] Transform grid;
    [SerializeField] Renderer gridRenderer;
    [SerializeField] Transform[] arrows;
    Vector3[] localPositions;
    private PlacementManagerLandscape parentPlacementManager;
    private Material[] arrowMaterials;
    private Material gridmaterial;

    /// <summary>
    /// The manager is stored before Detach, which parents the object to it. The arrow materials
    /// come from Renderer.material, which gives per-renderer copies. The grid material is cloned,
    /// so tint and tiling changes stay off the shared asset.
    /// </summary>
    public void Init(PlacementManagerLandscape _parentPlacementManager)
    {
        parentPlacementManager = _parentPlacementManager;

        localPositions = new Vector3[arrows.Length];
        for (int i = 0; i < arrows.Length; ++i)
        {
            localPositions[i] = MeldaRia.Consts.Vec3Zero;
        }

        Detach();
        if (arrows.Length != 4)
        {
            throw new UnityException("Expected 4 arrows, got " + arrows.Length);
        }
        arrowMaterials = new Material[arrows.Length];
        for (int i = 0; i < arrows.Length; ++i)
        {
            arrowMaterials[i] = arrows[i].GetComponentInChildren<Renderer>(true).material;
        }
        gridmaterial = Instantiate<Material>(gridRenderer.sharedMaterial);
        gridRenderer.sharedMaterial = gridmaterial;
    }

    public void AttachTo(PlacementItemLandscape _item)
    {
        MeldaRia.Transforms.ParentAndResetTransform(transform, _item.transform);
        SetArrowPositions(_item);
        gameObject.SetActive(true);
    }

    public void Detach()
    {
        MeldaRia.Transforms.ParentAndResetTransform(transform, parentPlacementManager.transform);
        gameObject.SetActive(false);
    }

    private void SetArrowPositions(PlacementItemLandscape _item)
    {
        Vector3 offset = MeldaRia.Consts.Vec3Zero;
        // Even-width items get a half-cell offset on x, even-depth items on z, and the same offset
        // applies to the grid. y is zeroed below.
        if (_item.gridSize.x % 2 == 0)
        {
            offset.x = 0.5f;
        }
        if (_item.gridSize.y % 2 == 0)
        {
            offset.z = 0.5f;
        }
        offset.y = 0;

        // For a 3x2 item the offset is (0, 0, 0.5). The left and right arrows sit at x -1.5 and
        // 1.5, and the down and up arrows at z -0.5 and 1.5.
        localPositions[arrowLeft] = MeldaRia.Consts.Vec3Right * -(float)_item.gridSize.x * 0.5f + offset;
        localPositions[arrowRight] = MeldaRia.Consts.Vec3Right * (float)_item.gridSize.x * 0.5f + offset;
        localPositions[arrowDown] = MeldaRia.Consts.Vec3Forward * -(float)_item.gridSize.y * 0.5f + offset;
        localPositions[arrowUp] = MeldaRia.Consts.Vec3Forward * (float)_item.gridSize.y * 0.5f + offset;

        for (int i = 0; i < arrows.Length; ++i)
        {
            arrows[i].localPosition = localPositions[i];
        }

        // The grid scales to the footprint, and its texture tiles once per cell, so a 3x2 item
        // gets 3x2 tiles.
        grid.localScale = new Vector3(_item.gridSize.x, _item.gridSize.y, _item.gridSize.y);
        grid.localPosition = offset;
        gridmaterial.mainTextureScale = _item.gridSize;
    }

    /// <summary>
    /// The same colour is applied to every arrow and to the grid.
    /// </summary>
    public void SetState(States _state)
    {
        Color c = _state == States.Normal ? placementClearColor : placementBlockedColor;
        for (int i = 0; i < arrowMaterials.Length; ++i)
        {
            arrowMaterials[i].color = c;
        }
        gridmaterial.color = c;
    }
}
