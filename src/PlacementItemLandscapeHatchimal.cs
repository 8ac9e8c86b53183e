/*
 * Places a character into a landscape house instead of onto the grid. Init spawns the character's
 * art under artContainer and sets up roaming and accessories. While the character is dragged, rays
 * hit only the selectable layer, and SetPosition previews the house under the pointer and records
 * it in pendingHouse. A drop succeeds only onto a house that is not under construction, which then
 * receives the character through SetHatchimal; any other drop sends it to the inventory. SetHouse
 * moves the character to the house's landscape and starts roaming, and PutBackInInventory detaches
 * it from its house first.
 */
using UnityEngine;
using MeldaRia;

public class PlacementItemLandscapeHatchimal : PlacementItemLandscape
{

	[Header("Landscape Character - Hierarcy")]
	[SerializeField]
	private Transform artContainer;
	[SerializeField]
	private GameObject characterMarkerPrefab;

	private Transform parentTransform;
	private CharacterArt characterArt;
	private CharacterAccessories characterAccessories;
	private CharacterRoamOutdoor characterRoam;
	private PlacementItemLandscapeHouse pendingHouse;

	public PlacementItemLandscapeHouse MyHouse { get; private set; }

	protected override LayerMask TargetLayerMask {
		// Only the selectable layer (the houses) is hit while moving a character.
		get { return 1 << (int)Layers.Landscape_Selectable; }
	}

	public override bool SnapToGrid {
		get { return false; }
	}

	public override GameObject ArtRoot {
		get { return characterArt.gameObject; }
	}

	public override void Init(System.Collections.Generic.Dictionary<string, string> _data, bool _fromLoad = false)
	{
		base.Init(_data, _fromLoad);

		characterRoam = GetComponent<CharacterRoamOutdoor>();

		// Load
		var art = ResourceManager.GetCharacterArt(InvItem.ItemInfo.PlacementData.ItemObjectResource + "_LOD_A", true);
		characterArt = Instantiate(art);
		characterArt.transform.ParentAndResetTransform(artContainer);

		if(characterRoam)
		{
			characterRoam.Init(characterArt, myTrans.position, parentLandscape, false);
		}

		characterAccessories = characterArt.GetComponent<CharacterAccessories>();
		if(characterAccessories)
		{
			characterAccessories.SetArt(characterArt);
			characterAccessories.Refresh(InvItem as InventoryItem_Hatchimal);
		}

		if(characterMarkerPrefab != null)
		{
			var markerGo = Instantiate(characterMarkerPrefab, artContainer);
		}

		if(!GameMaster.FTUEManager.HasScreenBeenPassed(FTUE_Consts.ScreenLabels.WaitForCustomiseClose))
		{
			// With the collider off, raycasts can't hit the character until that FTUE screen has
			// been passed.
			GetComponent<Collider>().enabled = false;
		}
	}

	public override void StartWorld()
	{
		base.StartWorld();

		SetTargetLayerMask();
	}

	public override void OnRegister()
	{
		base.OnRegister();
		characterRoam.Subscribe();
	}

	public override void OnDeregister()
	{
		base.OnDeregister();
		characterRoam.Unsubscribe();
	}

	public override void UpdateMovement(Vector3 _screenPos, Ray _screenToWorldRay, float _rayDistance)
	{
		// Stops the preview on the previously hovered house and clears pendingHouse before the
		// base movement runs.
		PreviewOnHouse(null);
		base.UpdateMovement(_screenPos, _screenToWorldRay, _rayDistance);
	}

	internal virtual void SetHouse(PlacementItemLandscapeHouse _house, bool _snap = true)
	{
		// pendingHouse is filled only when nothing is pending, so an existing pending house is
		// kept.
		if(pendingHouse == null)
		{
			pendingHouse = _house;
		}

		MyHouse = _house;

		if(characterRoam && _house)
		{
			UpdateTargetLandscape(_house.parentLandscape);
			characterRoam.SetPosition(_house.transform.position);
			PlayFabManager.AddEvent(new PlayFabEvent_HatchimalPlacedInHouse(_house.WorldInstanceID, InvItem.InstanceId));
			characterRoam.SetRoam(true);
		}
		else
		{
			// Without a roam component, or with a null house, the character returns to the
			// inventory. MyHouse is already set at this point, so PutBackInInventory detaches the
			// character from that house.
			PutBackInInventory();
			return;
		}

		if(_snap)
		{
			SnapToHousePosition();
		}
	}

	public override void Selected()
	{
		// Cannot select while in FTUE, or else you cause navigation issues
		if(!GameMaster.FTUEManager.IsFTUECompleted)
		{
			return;
		}

		PlacementManagerLandscape.PlayAudioSpatial("VO_Spatial_Hello", myTrans);

		UIMaster.ItemPopupMenu.ShowHatchimal(this);
		base.Selected();
	}

	public override void Deselected()
	{
		base.Deselected();
		UIMaster.ItemPopupMenu.Hide();
	}

	protected override void SetStatePlacing(States _fromState)
	{
		base.SetStatePlacing(_fromState);

		// Animate them in the hand while placing
		characterArt.SetHeldAnim(true);

		characterRoam.SetRoam(false);

		// Make sure it switches to the animal tab
		UIMaster.InvSelection.SelectTab(4);
	}

	protected override void OnDropped(DropResult _result)
	{
		// The incoming result is ignored: success depends only on hovering over a house that isn't
		// under construction.
		if(pendingHouse != null && !pendingHouse.IsConstructing)
		{
			base.OnDropped(DropResult.Success);
			pendingHouse.SetHatchimal(this, false);
		}
		else
		{
			PutBackInInventory();
			return;
		}
	}

	protected override void SetPosition(RaycastHit _hitData)
	{
		var house = _hitData.transform.GetComponentInParent<PlacementItemLandscapeHouse>();

		myTrans.position = _hitData.point;
		PreviewOnHouse(house);
	}

	private void PreviewOnHouse(PlacementItemLandscapeHouse _house)
	{
		if(pendingHouse && pendingHouse != _house)
		{
			pendingHouse.PreviewHatchimal(null);	// Stop previewing last house in case we moved off it
		}

		if(_house)
		{
			_house.PreviewHatchimal(this);
		}

		// This is null when the ray is not over a house, so releasing there sends the character
		// back to the inventory.
		pendingHouse = _house;
	}

	public override void PutBackInInventory()
	{
		// Remove this character from house
		if(MyHouse)
		{
			PlayFabManager.AddEvent(new PlayFabEvent_HatchimalPlacedInHouse(MyHouse.WorldInstanceID, null));
			MyHouse.SetHatchimal(null, false);
		}
		MyHouse = null;

		base.PutBackInInventory();
	}

	public void SnapToHousePosition()
	{
		// Snap character to a location in the house
		if(MyHouse)
		{
			myTrans.position = MyHouse.GetHatchimalSnapPos();
		}

		// Clamp and snap made for outdoor plots
		parentLandscape.ClampAndSnapPos(this);

		// Set roam position to this new postion
		characterRoam.SetPosition(myTrans.position);
	}

	protected override ItemFlags GetDefaultFlags()
	{
		// Transient makes the base Init skip the Glamscaper achievement for characters.
		var flags = base.GetDefaultFlags() | ItemFlags.Transient | ItemFlags.ManualPlacementCount;
		return flags;
	}

}
