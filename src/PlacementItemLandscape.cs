/*
 * Gives a placeable item a position on a landscape's cell grid. Init reads the landscape ID from
 * key "c" and the grid position from key "d" of the saved data. StartWorld then parents the item
 * to that landscape, derives its footprint from gridSize, caches the position as the last good one
 * and marks the cells occupied. While the item is dragged, SetPosition can move it onto whichever
 * landscape the ray hits, and a drop is blocked unless the landscape reports Free. A failed drop
 * falls back to the cached position, or sends the item to the inventory if it never had one.
 */
using UnityEngine;
using MeldaRia;
using System.Collections.Generic;

public class PlacementItemLandscape : PlacementItem
{

	/// <summary>
	/// Each table is indexed by a gridSize component, which must be 0 to 5. Size 3 gives -1..1 and
	/// size 4 gives -1..2, so for sizes 1 to 5 the footprint spans that many cells, with odd sizes
	/// centred on gridPos.
	/// </summary>
	private static readonly int[] bottomLeftBounds = { 0, 0, 0, -1, -1, -2 };
	private static readonly int[] topRightBounds = { 0, 0, 1, 1, 2, 2 };
	/// <summary>
	/// A sentinel meaning no grid position; lastGridPos holds it until StartWorld or the first
	/// successful drop.
	/// </summary>
	public static readonly Vector2Int nullGridPos = new Vector2Int(-1, -1);
	public static readonly Vector3 nullVec3Pos = new Vector3(-1, -1, -1);

	protected PlacementManagerLandscape parentManager;
	internal Landscape parentLandscape;
	protected int objectID;
	protected UILandscapeSubscriber uiSubscriber;

	[Header("Landscape Item - Settings")]
	public Vector2Int gridSize = Vector2Int.one;
	internal Vector2Int gridPos = new Vector2Int(-1, -1);
	// Relative to grid pos. Stores [0] as the bottom-left and [1] as the top-right
	internal Vector2Int[] gridBounds = new Vector2Int[2];
	// Absolute footprint in grid units. [0] the bottom-left and [1] the top-right
	internal Vector2Int[] gridFootprint = new Vector2Int[2];
	// Cache it, for when re-opening store and recalling last grid pos
	private Vector2Int lastGridPos = new Vector2Int(-1, -1);
	private Vector3 lastVec3Pos = new Vector3(-1, -1, -1);

	[Header("Landscape Item - UI")]
	[SerializeField]
	private Vector3 uiOffset = new Vector3(0f, 2.5f, 0f);

	public override bool CanBePickedUp { get { return GameMaster.FTUEManager.IsFTUECompleted; } }

	public Vector3 UIOffset { 
		get { return uiOffset; }
	}

	public int ObjectID
	{
		get { return objectID; }
	}

	public string NameID {
		get { return InvItem.ItemInfo.DisplayName + "_" + ObjectID; }
	}

	public string PlayerPrefsID
	{
		get
		{
			return InvItem.ItemInfo.PlacementData.ItemObjectResource +
				"_" + ObjectID;
		}
	}

	public virtual bool SnapToGrid { get { return true; } }

	public UILandscapeSubscriber UISubscriber
	{
		get { return uiSubscriber; }
	}

	public int LoadedLandscapeID { get; private set; }	// World it was loaded on


	public override void Init(Dictionary<string, string> _data, bool _fromLoad = false)
	{
		uiSubscriber = GetComponent<UILandscapeSubscriber>();

		base.Init(_data, _fromLoad);

		LoadedLandscapeID = int.Parse(_data["c"]);
		gridPos = HatchiConvert.StringToVector2Int(_data["d"]);

		parentManager = GameMaster.PlacementManagerLandscape;
		parentLandscape = parentManager.GetLandscape(LoadedLandscapeID);

		// Only fresh placements of non-transient items count toward the achievement; items
		// restored from a load do not.
		if(!_fromLoad && !HasAnyFlags(ItemFlags.Transient))
		{
			GameMaster.AchievementManager.ProgressAchievement(AchievementTypes.Glamscaper, 1);
		}
	}

	public override void StartWorld()
	{
		base.StartWorld();

		UpdateTargetLandscape(parentLandscape);

		CalculateFootprint();
		RefreshFootprintPos();
		// Caching here means a later failed drop returns the item to where it started in the
		// world.
		lastGridPos = gridPos;
		lastVec3Pos = myTrans.position;

		parentLandscape.MarkGrid(this, Landscape.GridStates.Occupied);
	}

	/// <summary>
	/// Parents this item to the given landscape and places it there according to its grid position.
	/// </summary>
	/// <param name="_parentLandscape"></param>
	public void UpdateTargetLandscape(Landscape _parentLandscape)
	{
		parentLandscape = _parentLandscape;
		transform.ParentAndResetTransform(_parentLandscape.transform);

		// Set local pos based on grid pos
		Vector3 localPos = Consts.Vec3Zero;
		// The position is computed after reparenting, so it is local to the new landscape.
		parentLandscape.GridPosToLocalWorldPos(gridPos, ref localPos);
		myTrans.localPosition = localPos;
	}

	public void SetObjectID(int _id)
	{
		objectID = _id;
	}

	protected override void UpdatePlacing()
	{
		UILandscapesUpdatePos();
	}

	protected override void SetStatePlacing(States _fromState)
	{
		base.SetStatePlacing(_fromState);

		if(!PanelManager.Instance.IsScreenEnabled(PanelID.InventorySelection))
		{
			PanelManager.Instance.EnableScreen(PanelID.InventorySelection);
		}

		enabled = true;
	}

	public override void UpdateState(float _dTime)
	{
		base.UpdateState(_dTime);

		if(!UISubscriber) return;

		foreach(System.Type t in UISubscriber.UITypeKeys)
		{
			CalculateUIState(t, UISubscriber.GetUIItem(t));
		}
	}

	protected override void OnDropped(DropResult _result)
	{
		base.OnDropped(_result);

		if(_result == DropResult.OffWorld || _result == DropResult.Blocked)
		{
			// Restores the last good spot and re-enters with Success, which updates the cache and
			// notifies the manager. On return, _result still holds the failure value, so the
			// Success block below doesn't run twice.
			if(lastGridPos != nullGridPos)
			{
				gridPos = lastGridPos;
				myTrans.position = lastVec3Pos;
				OnDropped(DropResult.Success);
			}
			else
			{
				// The item was never successfully placed, so there is no spot to return to; it
				// goes back to the inventory and is destroyed.
				PutBackInInventory();
				parentManager.DestroyItem(this);
				return;
			}
		}

		if(_result == DropResult.Success)
		{
			lastGridPos = gridPos;
			lastVec3Pos = myTrans.position;

			parentManager.ItemDropped(this);

			if(GameMaster.FTUEManager.CompleteScreenIfMatching(FTUE_Consts.ScreenLabels.PlacingOutdoorDecor))
			{
				if(PanelManager.Instance.IsScreenEnabled(PanelID.InventorySelection))
					UIMaster.InvSelection.HideInventory();
			}
		}
	}

	protected override void SetPosition(RaycastHit _hitData)
	{
		if(_hitData.transform)
		{
			var landscape = _hitData.transform.GetComponent<Landscape>();

			// The ray may hit a different landscape, so the item moves over to it before the point
			// is applied. A hit without a Landscape component keeps the current landscape.
			if(landscape && landscape != parentLandscape)
			{
				UpdateTargetLandscape(landscape);
			}
		}

		myTrans.position = _hitData.point;
	}

	protected override bool IsDropBlocked()
	{
		// Any grid state other than Free, including Occupied, blocks the drop.
		return (parentLandscape.CanPlaceHere(this) != Landscape.GridStates.Free);
	}

	public override ClockStone.AudioObject PlayAudio(string _name)
	{
		return PlacementManagerLandscape.PlayAudioSpatial(_name, myTrans);
	}

	private void CalculateFootprint()
	{
		gridBounds[0].x = bottomLeftBounds[gridSize.x];
		gridBounds[0].y = bottomLeftBounds[gridSize.y];

		gridBounds[1].x = topRightBounds[gridSize.x];
		gridBounds[1].y = topRightBounds[gridSize.y];
	}

	protected virtual int CalculateUIState(System.Type _type, UILandscapeItemBase _item)
	{
		if(MoneyGenerator && MoneyGenerator.ShouldShowCollect) return 1;
		return 0;
	}

	public void RefreshFootprintPos()
	{
		// Example: gridPos (5,5) with gridSize (3,2) gives bounds (-1,0)..(1,1) and a footprint of
		// (4,5)..(6,6).
		gridFootprint[0] = gridPos + gridBounds[0];
		gridFootprint[1] = gridPos + gridBounds[1];
	}

	public void SetLandscapeUIActive(bool _active)
	{
		if(!UISubscriber) return;

		foreach(System.Type t in UISubscriber.UITypeKeys)
		{
			UISubscriber.GetUIItem(t).gameObject.SetActive(_active);
		}
	}

	public void UILandscapesUpdatePos()
	{
		if(!UISubscriber) return;
	}

}
