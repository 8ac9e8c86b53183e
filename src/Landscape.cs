/*
 * Stores a rectangular grid of cells for one island and snaps placed items onto it. Each cell has
 * a build state and a plot ID, both loaded from a CSV resource named after landscapeId and kept in
 * row-major arrays. Placement code calls ClampAndSnapPos while an item is dragged, CanPlaceHere to
 * test it, and ItemDropped or MarkGrid to mark its cells Occupied. Every change is followed by
 * RefreshOverlay, which places pooled cell blocks and merges them into one buildable mesh and one
 * occupied mesh. The buildable mesh also becomes the MeshCollider's mesh.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Landscape : MonoBehaviour
{
    /// <summary>
    /// The member name is used as the CSV resource name in LoadGridFromCSV, so renaming a member
    /// breaks its grid file.
    /// </summary>
    public enum LandscapeIDs
    {
        Invalid = -1,
        Island_01 = 0,
        Island_02,
        Island_03,
        Island_04,
        Island_05,
        Island_06,
        Island_07,
        Island_08,
        Island_09,
        Island_10,
        Island_11,
        Island_12,
    }

    /// <summary>
    /// The CSV cells are parsed into these values by name. Invalid marks a cell that belongs to no
    /// plot.
    /// </summary>
    public enum GridPlotIDs
    {
        Invalid = -1,
        Plot_01,
        Plot_02,
        Plot_03,
        Plot_04,
        Plot_05,
        Plot_06,
        Plot_07,
        Plot_08,
        Plot_09,
        Plot_10,
        Plot_11,
        Plot_12,
    }

    /// <summary>
    /// NonBuildable comes only from cells whose plot ID is Invalid. Occupied is set by MarkGrid.
    /// </summary>
    public enum GridStates
    {
        Free,
        Occupied,
        NonBuildable,
    }
    /// <summary>
    /// Holds one entry per cell at index y * width + x. It is created only by LoadGridFromCSV, so
    /// it is null until a load has run.
    /// </summary>
    private GridStates[] gridStates;



    public LandscapeIDs landscapeId = LandscapeIDs.Invalid;
    private GridPlotIDs[] gridPlotIDs;

    /// <summary>
    /// An even size puts cell centres at n + 0.5 in both GridPosToLocalWorldPos and the half-block
    /// offset in ClampAndSnapPos. For example, width 16 and cell 0 give 0.5 - 8 = -7.5. An odd
    /// width would put the centres on whole numbers, and the two would no longer agree.
    /// </summary>
    [Header("Grid Size - MUST BE EVEN!")]
    [Tooltip("You cheeky boi, make sure we even!")]
    public int width = 16;
    [Tooltip("You cheeky boi, make sure we even!")]
    public int height = 16;
    public float scale = 1f;

    private List<PlacementItemLandscape> landscapeItems = new List<PlacementItemLandscape>();

    public MeshCollider meshCollider;
    Vector2 boundsMin;
    Vector2 boundsMax;

    const string PPprefix = "Landscape_";
    private Vector2 gridBlockSize;
    private Vector2 halfBlockSize;

    [SerializeField]
    private GameObject overlayContainer;
    [SerializeField]
    private MeshFilter meshFilterBuildable;
    [SerializeField]
    private MeshFilter meshFilterNonBuildable;
    private Mesh meshBuildable;
    private Mesh meshNonBuildable;
    private Mesh originalQuadMesh;
    /// <summary>
    /// Each valid plot ID found in the grid, kept once, in the order it was first seen.
    /// </summary>
    List<GridPlotIDs> targetPlotIDs = new List<GridPlotIDs>();
    public List<GridPlotIDs> TargetPlotIDs
    {
        get
        {
            return targetPlotIDs;
        }
    }

    /// <summary>
    /// Blocks in use during a RefreshOverlay rebuild, and a pool of deactivated blocks that
    /// GetBlock reuses.
    /// </summary>
    private List<LandscapeGridBlock> blocks = new List<LandscapeGridBlock>();
    private Queue<LandscapeGridBlock> blocksUnused = new Queue<LandscapeGridBlock>();
    private List<MeshFilter> meshFiltersBuildable = new List<MeshFilter>();
    private List<MeshFilter> meshFiltersNonBuildable = new List<MeshFilter>();
    private bool buildableVisible = true;
    private bool nonBuildableVisible;
    /// <summary>
    /// After the first refresh the collider mesh is replaced only when a rebuild is forced.
    /// </summary>
    private bool builtColliders;

    private void Awake()
    {
        meshCollider = GetComponent<MeshCollider>();

        gridBlockSize = new Vector2(1f, 1f);
        halfBlockSize = gridBlockSize * 0.5f;
        // For a 16-wide grid this gives x from -8.5 to 8.5, which is half a cell beyond each edge.
        // ClampAndSnapPos clamps against these bounds before snapping.
        boundsMin = new Vector2(-0.5f + -halfBlockSize.x * width, -0.5f + -halfBlockSize.y * height);
        boundsMax = new Vector2(0.5f + halfBlockSize.x * width, 0.5f + halfBlockSize.y * height);
    }

    /// <summary>
    /// Converts a cell centre to a cell index, truncating toward zero. With width 16, local x 3.5
    /// gives 3.5 - 0.5 + 8 = 11.
    /// </summary>
    public void LocalWorldPosToGridPos(Vector3 _localPos, ref Vector2Int _gridPos)
    {
        _gridPos.x = (int)(_localPos.x - 0.5f + width / 2f);
        _gridPos.y = (int)(_localPos.z - 0.5f + height / 2f);
    }

    /// <summary>
    /// The inverse of LocalWorldPosToGridPos: cell 11 of 16 gives 11.5 - 8 = 3.5. The y value of
    /// _localPos is left as it was.
    /// </summary>
    public void GridPosToLocalWorldPos(Vector2Int _gridPos, ref Vector3 _localPos)
    {
        _localPos.x = (_gridPos.x + 0.5f) - width / 2f;
        _localPos.z = (_gridPos.y + 0.5f) - height / 2f;
    }

    /// <summary>
    /// Moves the item to the nearest valid cell centre, writes its gridPos and refreshes its
    /// footprint. With a 1x1 item at (3.2, 4.7), z first drops to 3.7. Clamping leaves it
    /// unchanged, and truncating then adding 0.5 gives (3.5, 3.5), which is grid cell (11, 11) on a
    /// 16x16 grid. Even-sized footprints are shifted one more unit on that axis.
    /// </summary>
    public void ClampAndSnapPos(PlacementItemLandscape _item)
    {
        Transform worldTrans = _item.transform;
        Vector3 localPos = worldTrans.localPosition;
        localPos.z--;
        if (_item.gridSize.x % 2 == 0)
        {
            localPos.x--;
        }
        if (_item.gridSize.y % 2 == 0)
        {
            localPos.z--;
        }

        // The clamp range shrinks by the item's footprint offsets. With gridBounds[0].x = -1, minX
        // becomes -8.5 + 1 = -7.5.
        float minX = boundsMin.x - _item.gridBounds[0].x * gridBlockSize.x;
        float minY = boundsMin.y - _item.gridBounds[0].y * gridBlockSize.y;
        float maxX = boundsMax.x - _item.gridBounds[1].x * gridBlockSize.x;
        float maxY = boundsMax.y - _item.gridBounds[1].y * gridBlockSize.y;
        if (localPos.x < minX)
        {
            localPos.x = minX;
        }
        else if (localPos.x > maxX)
        {
            localPos.x = maxX;
        }
        if (localPos.z < minY)
        {
            localPos.z = minY;
        }
        else if (localPos.z > maxY)
        {
            localPos.z = maxY;
        }

        // The cast to int truncates toward zero rather than flooring, and the half block then
        // moves the value onto a cell centre.
        localPos.x /= gridBlockSize.x;
        localPos.x = (int)localPos.x;
        localPos.x *= gridBlockSize.x;
        localPos.x += halfBlockSize.x;
        localPos.z /= gridBlockSize.y;
        localPos.z = (int)localPos.z;
        localPos.z *= gridBlockSize.y;
        localPos.z += halfBlockSize.y;

        LocalWorldPosToGridPos(localPos, ref _item.gridPos);
        worldTrans.localPosition = localPos;
        _item.RefreshFootprintPos();
    }

    /// <summary>
    /// Returns the inclusive cell rectangle gridPos + gridBounds[0] to gridPos + gridBounds[1],
    /// clipped to the grid. With gridPos (0, 5) and bounds (-1, -1) to (1, 1), it gives x 0..1 and
    /// y 4..6. Parts that fall off the grid are dropped, not reported.
    /// </summary>
    private void GetRectangularFootprint(PlacementItemLandscape _item, out int startX, out int startY, out int endX, out int endY)
    {
        startX = _item.gridPos.x + _item.gridBounds[0].x;
        if (startX < 0)
        {
            startX = 0;
        }
        startY = _item.gridPos.y + _item.gridBounds[0].y;
        if (startY < 0)
        {
            startY = 0;
        }
        endX = _item.gridPos.x + _item.gridBounds[1].x;
        if (endX > width - 1)
        {
            endX = width - 1;
        }
        endY = _item.gridPos.y + _item.gridBounds[1].y;
        if (endY > height - 1)
        {
            endY = height - 1;
        }
    }

    /// <summary>
    /// Scans the footprint row by row and returns the first cell that is not Free. Whether Occupied
    /// or NonBuildable comes back depends on which cell is reached first. Free is returned only if
    /// every cell is Free.
    /// </summary>
    public GridStates CanPlaceHere(PlacementItemLandscape _item)
    {
        int i, j;
        int k;
        int l;
        GetRectangularFootprint(_item, out i, out j, out k, out l);
        for (int y = j; y <= l; ++y)
        {
            for (int x = i; x <= k; ++x)
            {
                var gridState = GetGridState(x, y);
                if (gridState != GridStates.Free)
                {
                    return gridState;
                }
            }
        }
        return GridStates.Free;
    }

    /// <summary>
    /// There is no range check. x must be in 0..width-1 and y in 0..height-1, and the grid must
    /// already be loaded.
    /// </summary>
    public void SetGridState(int _x, int _y, GridStates _gridState)
    {
        gridStates[_y * width + _x] = _gridState;
    }

    public GridStates GetGridState(int x, int y)
    {
        return gridStates[y * width + x];
    }

    /// <summary>
    /// Also records the ID in targetPlotIDs, so every plot ID stored through here appears in that
    /// list.
    /// </summary>
    public void SetGridPlotID(int _x, int _y, GridPlotIDs _gridState)
    {
        AddPlotID(_gridState);
        gridPlotIDs[_y * width + _x] = _gridState;
    }

    void AddPlotID(GridPlotIDs _plotID)
    {
        if (_plotID != GridPlotIDs.Invalid &&
            !targetPlotIDs.Contains(_plotID))
        {
            targetPlotIDs.Add(_plotID);
        }
    }

    public GridPlotIDs GetGridPlotID(int x, int y)
    {
        return gridPlotIDs[y * width + x];
    }

    /// <summary>
    /// The grid is loaded first if needed. A load resets every state from the CSV, so it must come
    /// before the marking, or the marks would be overwritten.
    /// </summary>
    public void MarkGrid(PlacementItemLandscape _item, GridStates _state)
    {
        int i, j;
        int k;
        int l;
        GetRectangularFootprint(_item, out i, out j, out k, out l);

        if (gridPlotIDs == null || gridPlotIDs.Length == 0)
            LoadGridFromCSV();

        for (int y = j; y <= l; ++y)
        {
            for (int x = i; x <= k; ++x)
            {
                SetGridState(x, y, _state);
            }
        }

        RefreshOverlay();
    }

    /// <summary>
    /// Duplicates are ignored, so registering an item twice leaves one entry.
    /// </summary>
    public void RegisterItem(PlacementItemLandscape _item)
    {
        if (!landscapeItems.Contains(_item))
            landscapeItems.Add(_item);
    }

    public void DeregisterItem(PlacementItemLandscape _item)
    {
        landscapeItems.Remove(_item);
    }

    /// <summary>
    /// Nothing happens on a failed drop. On success only snap-to-grid items take grid cells, and
    /// every successful drop is reported as Moved.
    /// </summary>
    public void ItemDropped(PlacementItemLandscape _item, bool _placedOk)
    {
        if (_placedOk)
        {
            GameMaster.PlacementManagerLandscape.SetOverlayVisibility(false);

            if (_item.SnapToGrid)
            {
                MarkGrid(_item, GridStates.Occupied);
            }

            GameMaster.PlacementManager.MarkItemChanged(_item, PlacementModification.Moved);
        }
    }

    public void ItemDestroyed(PlacementItem _item)
    {
        // Guards against the manager objects being gone, which can happen when a destroy occurs
        // during teardown.
        if (GameMaster.instance != null && GameMaster.PlacementManager != null)
        {
            GameMaster.PlacementManagerLandscape.SetOverlayVisibility(false);
        }
    }

    /// <summary>
    /// Reloading rebuilds every state from the CSV, which clears any Occupied marks, before the
    /// overlay is redrawn.
    /// </summary>
    public void Load()
    {
        LoadGridFromCSV();

        RefreshOverlay();
    }

    /// <summary>
    /// Counts the free, unlocked cells gathered by the last overlay rebuild. It counts cells, not
    /// plots.
    /// </summary>
    public int GetBuildablePlotCount
    {
        get
        {
            return meshFiltersBuildable != null ? meshFiltersBuildable.Count : 0;
        }
    }

    public Vector3 GetRandomPointOnMesh()
    {
        // Random.Range with int arguments excludes the upper value, so the index is always a valid
        // vertex. The vertex is added to the world position without rotation or scale.
        return transform.position + meshFilterBuildable.mesh.vertices[Random.Range(0, meshFilterBuildable.mesh.vertices.Length)];
    }

    /// <summary>
    /// Each free or occupied cell gets a pooled block at its centre. Occupied cells feed the
    /// non-buildable mesh, while free cells in unlocked plots feed the buildable mesh. Free cells
    /// in locked plots get a block but join neither mesh. The blocks serve only as transforms for
    /// combining and go back to the pool at the end.
    /// </summary>
    public void RefreshOverlay(bool _forceRebuildColliders = false)
    {
        if (originalQuadMesh == null)
        {
            originalQuadMesh = meshFilterBuildable.sharedMesh;
        }
        if (gridPlotIDs == null || gridPlotIDs.Length == 0)
            LoadGridFromCSV();

        if (GameMaster.instance && GameMaster.PlacementManagerLandscape)
        {
            Vector3 localPos = transform.position;
            Vector3 localScale = MeldaRia.Consts.Vec3One;
            Vector3 meshOffset = MeldaRia.Consts.Vec3Zero;
            float x = 1f / width;
            // This works out to -width/2 + 0.5 + i per cell. With width 16, i = 0 gives -7.5 and i
            // = 15 gives 7.5, which matches GridPosToLocalWorldPos.
            float start = -0.5f + x * 0.5f;

            meshFiltersBuildable.Clear();
            meshFiltersNonBuildable.Clear();

            // Returns the previous rebuild's blocks to the pool before new ones are taken.
            ClearBlocks();
            for (int y = 0; y < height; ++y)
            {
                for (int i = 0; i < width; ++i)
                {
                    var gridState = GetGridState(i, y);
                    if (gridState != GridStates.NonBuildable)
                    {
                        GridPlotIDs plotID = GetGridPlotID(i, y);
                        bool plotUnlocked = (GameMaster.PlacementManagerLandscape.GetPlotUnlockedStatus(plotID) == PlacementItemLandscapePlot.PlotStates.Unlocked);

                        meshOffset.x = (start + x * i) * width;
                        meshOffset.z = (start + x * y) * height;

                        LandscapeGridBlock item = GetBlock();
                        blocks.Add(item);
                        item.Init(this, meshOffset, localScale);

                        if (gridState == GridStates.Occupied)
                        {
                            meshFiltersNonBuildable.Add(item.myMeshFilter);
                        }
                        else if (plotUnlocked)
                        {
                            meshFiltersBuildable.Add(item.myMeshFilter);
                        }
                    }
                }
            }
        }

        // This runs even when the manager check above skipped the rebuild, and then it uses
        // whatever the lists still hold.
        CombineMeshes(meshFiltersBuildable, meshFilterBuildable, ref buildableVisible);

        CombineMeshes(meshFiltersNonBuildable, meshFilterNonBuildable, ref nonBuildableVisible);

        if (!builtColliders || _forceRebuildColliders)
        {
            meshCollider.sharedMesh = meshFilterBuildable.mesh;
            builtColliders = true;
        }

        ClearBlocks();
    }

    public void SetOverlayVisible(bool _visible)
    {
        overlayContainer.SetActive(_visible);
    }

    /// <summary>
    /// Loads the resource "Landscapes/&lt;landscapeId&gt;", for example "Landscapes/Island_03". CSV
    /// row y becomes grid row y. A missing file throws. A size mismatch is only logged, and cells
    /// the CSV lacks become Invalid, so they are NonBuildable.
    /// </summary>
    private void LoadGridFromCSV()
    {
        string path = "Landscapes/" + landscapeId;
        TextAsset csvFile = Resources.Load<TextAsset>(path);
        if (csvFile == null)
        {
            throw new UnityException("Could not load CSV '" + path + "'");
        }
        List<string[]> items = MeldaRia.CSV.PopulateFromCSV(csvFile);
        if (items.Count != height || items[0].Length != width)
        {
            Debug.LogError("CSV dimensions do not match landscape! CSV = " + items[0].Length + "x" + items.Count + ", landscape = " + width + "x" + height);
        }
        gridStates = new GridStates[width * height];
        gridPlotIDs = new GridPlotIDs[width * height];
        for (int y = 0; y < height; ++y)
        {
            for (int x = 0; x < width; ++x)
            {
                string id;
                if (y < items.Count && x < items[y].Length)
                    id = items[y][x];
                else
                    id = GridPlotIDs.Invalid.ToString();
                // Enum.TryParse also accepts numbers, so "3" becomes Plot_04. If parsing fails it
                // writes the default Plot_01, and SetGridPlotID then overwrites that with Invalid.
                if (!System.Enum.TryParse<GridPlotIDs>(id, out gridPlotIDs[y * width + x]))
                {
                    SetGridPlotID(x, y, GridPlotIDs.Invalid);
                }
                else
                {
                    AddPlotID(gridPlotIDs[y * width + x]);
                }

                GridStates idState = GetGridPlotID(x, y) == GridPlotIDs.Invalid ? GridStates.NonBuildable : GridStates.Free;
                SetGridState(x, y, idState);
            }
        }
    }

    /// <summary>
    /// Reuses a pooled block if there is one. Otherwise it creates a new block under the overlay
    /// container.
    /// </summary>
    private LandscapeGridBlock GetBlock()
    {
        if (blocksUnused.Count > 0)
        {
            return blocksUnused.Dequeue();
        }
        else
        {
            return Instantiate(PlacementManagerLandscape.GridBlockPrefab, overlayContainer.transform);
        }
    }
    private void ClearBlocks()
    {
        for (int i = 0; i < blocks.Count; ++i)
        {
            // Destroyed blocks fail this check and drop out of the pool.
            if (blocks[i] != null && blocks[i].gameObject != null)
            {
                blocks[i].gameObject.SetActive(false);
                blocksUnused.Enqueue(blocks[i]);
            }
        }
        blocks.Clear();
    }

    /// <summary>
    /// Each source mesh is moved into this landscape's local space and merged into one submesh on a
    /// new Mesh. An empty list hides the destination instead. The result is written back through
    /// _visible.
    /// </summary>
    private void CombineMeshes(List<MeshFilter> _srcMeshFilters, MeshFilter _destMeshFilter, ref bool _visible)
    {
        if (_srcMeshFilters.Count > 0)
        {
            _visible = true;
            CombineInstance[] combine = new CombineInstance[_srcMeshFilters.Count];
            Matrix4x4 worldToLocal = transform.worldToLocalMatrix;
            for (int i = 0; i < combine.Length; i++)
            {
                MeshFilter meshFilter = _srcMeshFilters[i];
                combine[i].mesh = meshFilter.sharedMesh;
                combine[i].transform = worldToLocal * meshFilter.transform.localToWorldMatrix;
            }
            _destMeshFilter.mesh = new Mesh();
            _destMeshFilter.mesh.CombineMeshes(combine, true);
        }
        else
        {
            _visible = false;
        }
        _destMeshFilter.gameObject.SetActive(_visible);
    }
}
