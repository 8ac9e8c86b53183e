/*
 * Runs the indoor room of a house. On load it spawns the room art for the house's level, respawns
 * the saved items, and tracks both the applied and the previewed wall and floor paper. The static
 * HouseData, filled from an outdoor house by SetSelectedHouseData, chooses the level, the save
 * data and the assigned hatchimal, so it must be set before LoadFromPlayerData and StartWorld run.
 * LoadFromPlayerData creates currentInteriorArt, which later spawning, papering and visibility
 * calls depend on. ZoomCamera and the per-frame UpdateZoom animate the camera between a view
 * framing and an edit framing, and OnItemModified turns item changes into PlayFab events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PlayFab.ClientModels;
using Newtonsoft.Json;

public class PlacementManagerIndoor : PlacementManager
{
	[Header("Hierarchy - Indoor")]
	[SerializeField]
	internal float floorHeight;



	[Header("Camera Zoom Variables")]
	public float zoomTime;
	/// <summary>
	/// Ortho sizes, positions and Euler rotations at the two ends of the zoom. ZoomCamera divides
	/// by viewOrth minus editOrth, and UpdateZoom divides by zoomTime, so the two sizes must differ
	/// and zoomTime must not be zero.
	/// </summary>
	public float viewOrth;
	public Vector3 viewPos;
	public Vector3 viewRot;
	public float editOrth;
	public Vector3 editPos;
	public Vector3 editRot;

	[Header("Drop Variables")]
	[SerializeField]
	internal float dropAcceleration = -3;

	[Header("Bounce Variables")]
	[SerializeField]
	internal AnimationCurve bounceCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
	[SerializeField]
	internal float bounceTime = 1;
	[SerializeField]
	internal float bounceHeight = 0.15f;



	//ARTWORK
	[Header("Art Variables")]
	public IndoorSceneLevel[] levels;
	//ARTWORK - COLORS
	[SerializeField]
	Color lightsOffTint = Color.white;
	//ARTWORK - DEFAULT TILES
	[Header("Defult Papers")]
	[SerializeField]
	string defaultWallpaper = "S1_PinkWallper";
	[SerializeField]
	string defaultFloorpaper = "S1_GrassWallpaper";
	//ARTWORK - AO
	[SerializeField]
	Material aoCardMaterial;
	//ARTWORK - COLLIDER
	internal float ceilingHeight = 3.5f;

	[Header("Wide Screen Variables")]
	public PinchZoom.CameraLimits iPadDiffLimitsView;
	public PinchZoom.CameraLimits iPadDiffLimitsEdit;


	/// <summary>
	/// Static, so it outlives this manager and carries the chosen house across into the indoor
	/// scene; every level, save and hatchimal lookup here reads it.
	/// </summary>
	public static IndoorHouseData HouseData { get; private set; } = new IndoorHouseData();

	public PlacementItemIndoorHatchimal AssignedHatchimal { get; private set; }
	public bool HasAssignedHatchimal { get { return AssignedHatchimal != null; } }




	private Camera cameraTarget { get { return GameMaster.PinchZoom.ChildCamera; } }
	private Transform zoomTarget { get { return cameraTarget.transform.parent; } }
	private bool isZooming;
	private bool toViewMode;
	private float zoomTimer;

	public override EnvironmentTypes CurrentEnvironmentType { get { return EnvironmentTypes.Indoor; } }
	protected override Camera MyCamera { get { return GameMaster.PinchZoom.ChildCamera; } }

	private IndoorSceneLevel currentLevelData { get { return levels[HouseData.houseLevel]; } }

	private InteriorRoomArt currentInteriorArt;


	private PlacementItemIndoorPolyvinylChloride previewItemWall;
	private PlacementItemIndoorPolyvinylChloride previewItemFloor;

	private PlacementItemIndoorPolyvinylChloride currentItemWall;
	private PlacementItemIndoorPolyvinylChloride currentItemFloor;

	private Material wallAOCardMaterial;
	/// <summary>
	/// Width of the back wall collider when the room art is spawned, kept so SpawnItemIndoor can
	/// narrow the collider relative to it for larger items.
	/// </summary>
	private float colliderWidthDefault;

	bool lightsEnabled = true;




	protected override void PostAwake()
	{
		base.PostAwake();

		BGMusicManager.SetMusic(BGMusicManager.Music.Indoor);

		UIMaster.MainMenu.SetButtonsState(UI_MainMenu.ButtonStates.Enabled,
																	UI_MainMenu.Buttons.Goals |
																	UI_MainMenu.Buttons.Shop |
																	UI_MainMenu.Buttons.Placements |
																	UI_MainMenu.Buttons.GoToOutdoor |
																	UI_MainMenu.Buttons.Currency_PlayerLvl |
																	UI_MainMenu.Buttons.Currency_Regular |
																	UI_MainMenu.Buttons.Currency_Premiums |
																	UI_MainMenu.Buttons.Screenshot |
																	UI_MainMenu.Buttons.Achievements |
																	UI_MainMenu.Buttons.Currency_VIP, true);
		UIMaster.MainMenu.SetButtonsState(UI_MainMenu.ButtonStates.Off,
																	UI_MainMenu.Buttons.Settings |
																	UI_MainMenu.Buttons.Profile |
																	UI_MainMenu.Buttons.CodeScanning |
																	UI_MainMenu.Buttons.Minigames |
																	UI_MainMenu.Buttons.Currency_Visitors, true);

		// Starts an animated zoom toward the view framing. UpdateZoom finishes it over the
		// following frames.
		ZoomCamera(false);

		// A per-room copy of the AO card material, so tinting it in PreviewPaper leaves the shared
		// asset unchanged; loaded items and previews all share this copy.
		wallAOCardMaterial = new Material(aoCardMaterial);
	}



	protected override void PostEnable()
	{
		base.PostEnable();
		// Lights are switched back on every time the manager is enabled, whatever state they were
		// left in.
		lightsEnabled = true;
		RefreshItemLightState(lightsEnabled);
	}

	protected override void PostStart()
	{
		base.PostStart();
	}

	protected override void PostDisable()
	{
		base.PostDisable();

		// Closes any open inventory selection panel at once, and restores the climate theme so a
		// lights-off tint does not carry over to the next scene.
		if (PanelManager.Instance != null && PanelManager.Instance.IsScreenEnabled(PanelID.InventorySelection))
			PanelManager.Instance.DisableScreenInstant(PanelID.InventorySelection);
		ClimateManager.instance.RefreshCurrentTheme();
	}

	protected override void PostUpdate(float _dTime)
	{
		base.PostUpdate(_dTime);

		UpdateZoom(_dTime);
	}

	public void MovedItemToUI()
	{
		touchContext = null;
		SetState(States.Idle);
	}




	public PlacementItem SpawnItemIndoor(InventoryItem _itemSpawnData)
	{
		ItemSpawnData spawnData = new ItemSpawnData();
		spawnData.deferred = true;

		// The spawn is deferred so that FinishSpawning can supply the custom data: key "b" holds
		// the inventory instance id (LoadFromPlayerData reads the same key) and key "d" holds a
		// zero vector as a string.
		PlacementItemIndoor newItem = SpawnIndependentItem(_itemSpawnData.ItemInfo, currentInteriorArt.transform, spawnData).GetComponent<PlacementItemIndoor>();

		Dictionary<string, string> customData = new Dictionary<string, string>();
		customData["b"] = _itemSpawnData.InstanceId;
		customData["d"] = HatchiConvert.Vector3ToString(Vector3.zero, 5);

		newItem.FinishSpawning(customData);

		//Size the back collider of the item zone depending on the size of the item. This to avoid hiding behind backs
		Vector3 currentColliderWallSize = currentInteriorArt.colliderWall.size;
		// Each size step narrows the wall collider by one unit from the width saved in
		// SpawnIndoorArt. With a default of 8, a small item gives 8, a medium one 7 and a large
		// one 6. Other sizes leave the current width as it is.
		switch (_itemSpawnData.ItemInfo.PlacementData.Size)
		{
			case SizeTypes.Small:
				{
					currentColliderWallSize.x = colliderWidthDefault;
				}
				break;
			case SizeTypes.Medium:
				{
					currentColliderWallSize.x = colliderWidthDefault - 1;
				}
				break;
			case SizeTypes.Large:
				{
					currentColliderWallSize.x = colliderWidthDefault - 2;
				}
				break;
			default:
				break;
		}

		currentInteriorArt.colliderWall.size = currentColliderWallSize;

		return newItem;
	}

	public static void SetSelectedHouseData(PlacementItemLandscapeHouse _house)
	{
		// The hatchimal id is an empty string when the house has none, which StartWorld treats as
		// no assigned hatchimal.
		HouseData.Init(_house.WorldInstanceID, _house.Upgrader.CurrentLevel, _house.MyHatchimal ? _house.MyHatchimal.InvItem.InstanceId : string.Empty);
	}

	private PinchZoom.CameraLimits GetPinchZoomLimits(bool _view)
	{
		IndoorSceneLevel tmpLevelData = null;
		PinchZoom.CameraLimits limits = null;

		// houseLevel counts from 1, so level 3 reads levels[2]. A level outside 1..levels.Length
		// logs an error and falls back to levels[0]. With no levels at all, the result is null.
		if(HouseData.houseLevel > 0 && HouseData.houseLevel <= levels.Length)
		{
			tmpLevelData = levels[HouseData.houseLevel - 1];
		}
		else
		{
			Debug.LogError("House level at " + HouseData.houseLevel);
			if(levels.Length > 0)
			{
				tmpLevelData = levels[0];
			}
			else
			{
				return limits;
			}
		}

		limits = _view ? tmpLevelData.pinchZoomLimitsView : tmpLevelData.pinchZoomLimitsEdit;
		PinchZoom.CameraLimits difLimits = _view ? iPadDiffLimitsView : iPadDiffLimitsEdit;

		// On 4:3 screens each side of the level's limits is shifted by the matching per-side
		// offset. For example, left 5 plus a difference of -1 gives 4.
		if (AspectRatio.Ratio == AspectRatio.ASPECT_RATIO.Landscape_4_3)
		{
			return new PinchZoom.CameraLimits
			{
				left   = limits.left   + difLimits.left,
				right  = limits.right  + difLimits.right,
				top    = limits.top    + difLimits.top,
				bottom = limits.bottom + difLimits.bottom
			};
		}
		else
		{
			return limits;
		}
	}

	public void ZoomCamera(bool _zoomedEdit)
	{
		if (GameMaster.PinchZoom == null) return;

		isZooming = true;
		toViewMode = !_zoomedEdit;
		// The fraction is how far the current ortho size has moved from view toward edit. With
		// viewOrth 10, editOrth 6 and a size of 9, it is 0.25. Starting the timer partway means an
		// interrupted zoom continues from where it is and does not jump.
		float delta = (viewOrth - cameraTarget.orthographicSize) / (viewOrth - editOrth);
		// Going to view mode the interpolation runs from edit to view, so the progress is 1 minus
		// the fraction, and the fraction 0.25 gives 0.75.
		delta = _zoomedEdit ? delta : 1 - delta;
		zoomTimer = delta * zoomTime;
	}

	public void UpdateZoom(float _dTime)
	{
		if (!isZooming) return;

		// The progress is read before the timer advances, so the first frame uses the start point
		// ZoomCamera set.
		float delta = zoomTimer / zoomTime;
		zoomTimer += _dTime;

		// Lerp position + rotation
		Vector3 newPos = zoomTarget.position;

		Vector3 posAndRot = Vector3.Lerp(toViewMode ? editPos : viewPos,
																		 !toViewMode ? editPos : viewPos,
																		 delta);
		// Only y and z are animated. The current x is kept so a horizontal pan survives the zoom.
		posAndRot.x = newPos.x;
		zoomTarget.position = posAndRot;

		zoomTarget.rotation = Quaternion.Slerp(toViewMode ? Quaternion.Euler(editRot) : Quaternion.Euler(viewRot),
																					 !toViewMode ? Quaternion.Euler(editRot) : Quaternion.Euler(viewRot),
																					 delta);

		// Lerp ortho
		cameraTarget.orthographicSize = Mathf.Lerp(toViewMode ? editOrth : viewOrth,
																							 !toViewMode ? editOrth : viewOrth,
																							 delta);

		// Lerp limits
		GameMaster.PinchZoom.LerpCameraLimits(GetPinchZoomLimits(toViewMode), GetPinchZoomLimits(!toViewMode), delta);

		// End lerp if done
		isZooming = delta <= 1;
	}
	/// <summary>
	/// Shows a paper on the room without committing it. The item is remembered as the preview for
	/// its type, so ApplyPreviewPaper can commit it or RevertPreviewPaper can undo it.
	/// </summary>
	public void PreviewPaper(PaperingTypes _type, PlacementItemIndoorPolyvinylChloride _newPaper)
	{
		MeshRenderer meshPreview = null;
		Material cardPreview = null;
		switch (_type)
		{
			case PaperingTypes.Wall: 
				meshPreview = currentInteriorArt.meshWall;
				cardPreview = wallAOCardMaterial;
				previewItemWall = _newPaper; 
				break;
			case PaperingTypes.Floor: 
				meshPreview = currentInteriorArt.meshFloor; 
				cardPreview = wallAOCardMaterial;
				previewItemFloor = _newPaper; 
				break;
		}

		SetRoomMaterial(meshPreview, _newPaper.material);
		
		if(_newPaper)
		{
			// Tints the shared AO card copy, which every loaded item's AO renderer uses, so all
			// their shadows match the new paper at once.
			cardPreview.color = _newPaper.AOColor;
		}
		
	}

	/// <summary>
	/// Restores the applied paper's material and clears the preview. With no paper applied, the
	/// configured default item's material is loaded by its item id.
	/// </summary>
	public void RevertPreviewPaper(PaperingTypes _type)
	{
		PlacementItemIndoorPolyvinylChloride revertItem = null;
		string defaultText = null;
		MeshRenderer targetMesh = null;
		switch (_type)
		{
			case PaperingTypes.Wall:
				revertItem = currentItemWall;
				defaultText = defaultWallpaper;
				targetMesh = currentInteriorArt.meshWall;
				previewItemWall = null;
				break;
			case PaperingTypes.Floor:
				revertItem = currentItemFloor;
				defaultText = defaultFloorpaper;
				targetMesh = currentInteriorArt.meshFloor;
				previewItemFloor = null;
				break;
		}

		if (revertItem)
		{
			SetRoomMaterial(targetMesh, revertItem.material);
		}
		else
		{
			SetRoomMaterial(targetMesh, defaultText);
		}
	}

	/// <summary>
	/// Commits the preview as the applied paper. The paper it replaces goes back to inventory,
	/// unless the preview is that same item. The preview field is left set.
	/// </summary>
	public void ApplyPreviewPaper(PaperingTypes _type)
	{
		PlacementItemIndoorPolyvinylChloride oldPaper = null;
		PlacementItemIndoorPolyvinylChloride newPaper = null;

		switch (_type)
		{
			case PaperingTypes.Wall: oldPaper = currentItemWall; newPaper = previewItemWall; currentItemWall = previewItemWall; break;
			case PaperingTypes.Floor: oldPaper = currentItemFloor; newPaper = previewItemFloor; currentItemFloor = previewItemFloor; break;
		}

		if (oldPaper != null && oldPaper != newPaper)
		{
			oldPaper.PutBackInInventory();
		}
	}

	void SetRoomMaterial(MeshRenderer _targetRenderer, string _itemID)
	{
		// Looks up the item's defaults by id, loads its placement prefab resource and takes the
		// material from its paper component.
		PlacementItem tmpItem = ResourceManager.GetPlacementItem(GameMaster.InventoryManager.GetItemDefaults(_itemID).PlacementData.ItemObjectResource, true);
		PlacementItemIndoorPolyvinylChloride tmpPvcItem = tmpItem.GetComponent<PlacementItemIndoorPolyvinylChloride>();
		SetRoomMaterial(_targetRenderer, tmpPvcItem.material);
	}

	void SetRoomMaterial(MeshRenderer _targetRenderer, Material _newMaterial)
	{
		// A null material leaves the renderer's current material in place.
		if (_newMaterial)
		{
			_targetRenderer.material = _newMaterial;
		}
	}

	public override CantPlaceReason CanSpawnItem(ItemData _item)
	{
		// Once the number of placed items reaches the title-data cap, the result is Full before
		// any base check runs. With a cap of 40, the 41st item is refused.
		if (AllPlacedItems.Count >= TitleDataManager.HatchTitleData.miscData.maxHouseItems)
			return CantPlaceReason.Full;

		return base.CanSpawnItem(_item);
	}

	public PlacementItemIndoorPolyvinylChloride GetPreviewPaper(PaperingTypes _type)
	{
		switch (_type)
		{
			case PaperingTypes.Wall: return previewItemWall;
			case PaperingTypes.Floor: return previewItemFloor;
		}
		return null;
	}

	public PlacementItemIndoorPolyvinylChloride GetAppliedPaper(PaperingTypes _type)
	{
		switch (_type)
		{
			case PaperingTypes.Wall: return currentItemWall;
			case PaperingTypes.Floor: return currentItemFloor;
		}
		return null;
	}

	public void ToggleLights()
	{
		lightsEnabled = !lightsEnabled;
		RefreshItemLightState(lightsEnabled);
	}

	void RefreshItemLightState(bool _lightsEnabled)
	{
		if (_lightsEnabled)
		{
			ClimateManager.instance.RefreshCurrentTheme();
		}
		else
		{
			// Switching the lights off multiplies every shader that reads the global tint by
			// lightsOffTint. Switching them on lets the climate theme reset the tint.
			Shader.SetGlobalColor("_GlobalTint_Mult", lightsOffTint);
		}
	}

	public override void Set3DWorldVisibility(bool _visible)
	{
		currentInteriorArt.gameObject.SetActive(_visible);
	}

	public void ShowAccessoryEditor()
	{
		// The hatchimal must be assigned and nothing may be held, otherwise the method logs and
		// returns without opening the editor.
		if (!HasAssignedHatchimal)
		{
			Debug.LogError("Can't open customisation screen, IndoorHatchimal is not set for this house. Button should've been disabled before getting this far.");
			return;
		}
		else if (GameMaster.PlacementManager.TouchedPlacementItem != null)
		{
			Debug.LogError("Can't open customisation screen, you are holding an object in the air at this time. Let go of object and try again.");
			return;
		}

		InventoryItem_Hatchimal cachedHatchimal = (AssignedHatchimal.InvItem as InventoryItem_Hatchimal);
		if (cachedHatchimal == null)
			throw new UnityException("Could not map IndoorHatchimal's InventoryItem '" + AssignedHatchimal.InvItem.ItemInfo.DisplayName + "' to an InventoryItem_Hatchimal!");

		// The indoor hatchimal is hidden and the camera zooms out to view before the base editor
		// opens for the inventory item. ExitAccessoryCustomisation shows it again.
		AssignedHatchimal.gameObject.SetActive(false);
		ZoomCamera(false); //zoom out
		ShowAccessoryEditor(cachedHatchimal);
	}
	public override void ExitAccessoryCustomisation()
	{
		base.ExitAccessoryCustomisation();
		AssignedHatchimal.gameObject.SetActive(true);
		// Reapplies accessories from the inventory item, so changes made in the editor appear on
		// the indoor model.
		AssignedHatchimal.CharacterAccessories.Refresh(AssignedHatchimal.InvItem as InventoryItem_Hatchimal);
	}

	protected override void OnItemModified(PlacementItem _item, PlacementModification _modification)
	{
		PlacementItemIndoor item = (PlacementItemIndoor)_item;

		Dictionary<string, string> customData = _item.GetCustomSaveData();

		// The item's whole custom save dictionary is serialized to JSON. The same dictionary is
		// then emptied and reused to carry only that JSON under key "f".
		string serializedSaveData = string.Empty;
		if(customData != null)
			serializedSaveData = JsonConvert.SerializeObject (customData);

		customData.Clear();
		customData["f"] = serializedSaveData;//Holds all custom save for each item.

		switch (_modification)
		{
			case PlacementModification.Placed:
				// Placement marks one unit of the inventory item as placed, and removal marks one
				// unit as unplaced, keyed by the instance id hash.
				GameMaster.InventoryManager.SetItemPlaced(_item.InvItem.InstanceId_Hash, 1);
				PlayFabManager.AddEvent(new PlayFabEvent_PlaceItemIndoors(item.WorldInstanceID, item.InvItem.InstanceId, item.transform.position, customData));
				break;

			case PlacementModification.Moved:
				PlayFabManager.AddEvent(new PlayFabEvent_MoveItemIndoors(item.WorldInstanceID, item.transform.position, customData));
				break;

			case PlacementModification.Removed:
				GameMaster.InventoryManager.SetItemUnplaced(_item.InvItem.InstanceId_Hash, 1);
				PlayFabManager.AddEvent(new PlayFabEvent_RemoveItem(item.WorldInstanceID, null));
				break;

			case PlacementModification.CustomSave:
				// A custom save sends the JSON string directly instead of the wrapped dictionary.
				PlayFabManager.AddEvent(new PlayFabEvent_CustomSave(item.WorldInstanceID, serializedSaveData, null));
				break;
		}
	}

	public override void LoadFromPlayerData()
	{
		// Applies the edit framing's limits before the room art exists, since GetPinchZoomLimits
		// needs only HouseData and the level array.
		GameMaster.PinchZoom.SetCameraLimits(GetPinchZoomLimits(false), true);
		currentInteriorArt = SpawnIndoorArt();

		// Room save data is keyed by the house instance id, so each house restores its own items.
		IndoorSaveData saveData = PlayerDataManager.HatchPlayerData.roomSaveData != null ? PlayerDataManager.HatchPlayerData.roomSaveData[HouseData.houseInstanceId] : null;

		if (saveData != null)
		{
			foreach (KeyValuePair<string, Dictionary<string,string>> item in saveData.allItems)
			{
				Dictionary<string, string> itemSave = item.Value;

				InventoryItem itemData = GameMaster.InventoryManager.Get(itemSave["b"]);
				ItemSpawnData spawnData = new ItemSpawnData();
				spawnData.fromLoad = true;
				spawnData.saveData = itemSave;
				PlacementItem placementItem = GameMaster.PlacementManager.SpawnItem(itemData, currentInteriorArt.transform, spawnData);
				// Saved wallpaper and floor paper items become the applied papers, which
				// RevertPreviewPaper and GetWorldCustomData then use.
				if (itemData.ItemInfo.ItemClass == ItemTypes.Wallpaper) { currentItemWall = (PlacementItemIndoorPolyvinylChloride)placementItem; }
				if (itemData.ItemInfo.ItemClass == ItemTypes.Floorpaper) { currentItemFloor = (PlacementItemIndoorPolyvinylChloride)placementItem; }

				PlacementItemIndoor indoorItem = placementItem as PlacementItemIndoor;
				if(indoorItem != null && indoorItem.AORenderer != null)
					indoorItem.AORenderer.sharedMaterial = wallAOCardMaterial;
			}
		}
	}
	private InteriorRoomArt SpawnIndoorArt()
	{
		// A level past the end of the array uses the last entry. For example, houseLevel 7 with
		// five levels gives index 4. Level 0 or below throws.
		int levelIndex = HouseData.houseLevel-1;
		if(levelIndex >= levels.Length)
		{
			levelIndex = levels.Length-1;
		}
		else if(levelIndex < 0)
		{
			throw new UnityException("Trying to enter a house that is still under construction, shouldn't have been able to get here");
		}

		InteriorRoomArt interiorArt = GameObject.Instantiate(levels[levelIndex].interiorArt);
		interiorArt.transform.SetParent(transform);
		colliderWidthDefault = interiorArt.colliderWall.size.x; //save SizeX from colliderWall so onDrop we can reset the colliderWall
		return interiorArt;
	}

	public override void StartWorld()
	{
		base.StartWorld();

		PlacementItemIndoorHatchimal hatchimal = null;
		if (!string.IsNullOrEmpty(HouseData.hatchimalInstanceId))
		{
			InventoryItem item = GameMaster.InventoryManager.Get(HouseData.hatchimalInstanceId);
			if (item != null)
			{
				// The hatchimal is spawned only if the house names one and the inventory still has
				// it. Otherwise null is assigned below.
				hatchimal = SpawnItemIndoor(item) as PlacementItemIndoorHatchimal;
			}
		}
		SetAssignedHatchimal(hatchimal);
	}

	/// <summary>
	/// Records the indoor hatchimal and keeps HouseData's id in step with it. A PlayFab event is
	/// sent only if the id changes, and the Customize button is enabled only when a hatchimal is
	/// present.
	/// </summary>
	public void SetAssignedHatchimal(PlacementItemIndoorHatchimal _hatchimal)
	{
		AssignedHatchimal = _hatchimal;
		if (AssignedHatchimal != null)
		{
			HouseData.ChangeHatchimalIfNecessary(AssignedHatchimal.InvItem as InventoryItem_Hatchimal);
			UIMaster.MainMenu.SetButtonsState(UI_MainMenu.ButtonStates.Enabled, UI_MainMenu.Buttons.Customize, true);
		}
		else
		{
			HouseData.ChangeHatchimalIfNecessary(null);
			UIMaster.MainMenu.SetButtonsState(UI_MainMenu.ButtonStates.Off, UI_MainMenu.Buttons.Customize, true);
		}
	}

	public override void GetWorldCustomData(ref Dictionary<string, string> _data)
	{
		// Stores the applied papers' instance id hashes as strings, with -1 meaning no paper is
		// applied.
		_data["LastWallpaper"] = (currentItemWall != null ? currentItemWall.InvItem.InstanceId_Hash : -1).ToString();
		_data["LastFloorPaper"] = (currentItemFloor != null ? currentItemFloor.InvItem.InstanceId_Hash : -1).ToString();
	}

	protected override void DownloadInstance(Action<RetrieveSaveDataResult> _complete, Action<HatchiPlayFabError> _failed)
	{
		// Fetches the indoor save for the house currently held in HouseData.
		PlayerDataManager.DownloadSaveData (EnvironmentTypes.Indoor, HouseData.houseInstanceId, _complete, _failed);
	}




	#region Intances
	/// <summary>
	/// Per-level settings, indexed by house level minus 1 when limits and room art are chosen.
	/// </summary>
	[Serializable]
	public class IndoorSceneLevel
	{
		public InteriorRoomArt interiorArt;
		public int itemLimit = 25;
		public PinchZoom.CameraLimits pinchZoomLimitsView;
		public PinchZoom.CameraLimits pinchZoomLimitsEdit;
	}

	[Serializable]
	public class IndoorHouseData
	{
		public int houseInstanceId;
		public int houseLevel;
		public string hatchimalInstanceId;

		public void Init(int _houseInstanceID, int _houseLevel, string _hatchimalInstanceId)
		{
			houseInstanceId = _houseInstanceID;
			houseLevel = _houseLevel;
			hatchimalInstanceId = _hatchimalInstanceId;
		}

		public void ChangeHatchimalIfNecessary(InventoryItem_Hatchimal _hatchimalInvItem)
		{
			// An event is sent only when the house's pet changes, including to or from having none.
			if((_hatchimalInvItem == null) ? !string.IsNullOrEmpty(hatchimalInstanceId) : _hatchimalInvItem.InstanceId != hatchimalInstanceId)
			{
				// Clearing the hatchimal stores null, not the empty string that
				// SetSelectedHouseData uses; both count as none in the check above.
				hatchimalInstanceId = _hatchimalInvItem == null ? null : _hatchimalInvItem.InstanceId;
				PlayFabManager.AddEvent(new PlayFabEvent_HatchimalPlacedInHouse(houseInstanceId, hatchimalInstanceId, null));
			}
		}
	}
	#endregion
}
