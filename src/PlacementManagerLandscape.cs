/*
 * Runs item placement for the outdoor scene, extending PlacementManager with a set of Landscape
 * objects, unlockable grid plots read from OutdoorMaster, a giggle tree whose level caps buildings
 * and plots, and spawned visitor characters. LoadFromPlayerData spawns the saved items, restores
 * the tree and each plot from the world's custom data, loads the landscapes, re-registers
 * everything and works out the next plot to unlock. It also stores the time away, which PostLoad
 * later hands to the character manager before counting buildings and spawning visitors. While an
 * item is dragged, its parent landscape clamps and snaps it, highlight arrows show whether the
 * cells are free, and the drop either places or rejects it. Each place, move, removal or custom
 * save becomes a PlayFab event carrying the item's serialized custom data.
 */
using ClockStone;
using Newtonsoft.Json;
using MeldaRia;
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlacementManagerLandscape : PlacementManager
{
  /// <summary>
  /// PlayerPrefs key prefix for the camera position; "x", "y" and "z" are appended, written in
  /// PostDisable and read back in PostEnable.
  /// </summary>
  private const string playerPrefsLastCamPosPrefix = "LastCameraPos";

  [Header("Landscape Specific")]
  [SerializeField]
  private LandscapeHighlightArrows highlightArrowPrefab;

  [SerializeField]
  private Landscape[] landscapes;

  [Header("Landscape Grid")]
  [SerializeField]
  private LandscapeGridBlock gridBlockPrefab;

  [SerializeField]
  private Material gridGreen;

  [SerializeField]
  private Material gridRed;

  private LandscapeGiggleTree myGiggleTree;
  private LandscapeHighlightArrows highlightArrows;
  /// <summary>
  /// Number of placed items whose class is Building. Only UpdateBuildingCount changes it, and
  /// CanPlaceBuilding compares it with the tree's limit.
  /// </summary>
  private int buildingCount;

  /// <summary>
  /// Being static, this is shared by every instance. CalculateNextPlot sets it to the first locked
  /// plot it finds; if none is locked, it keeps whatever it held before. PlotsUnlocked reads its
  /// integer value.
  /// </summary>
  private static Landscape.GridPlotIDs nextPlotToUnlock = Landscape.GridPlotIDs.Invalid;

  /// <summary>
  /// House removals since the last save. OnGameSaved resets it, and OnItemModified saves the game
  /// once it passes 3.
  /// </summary>
  private int housesRemoved = 0;
  /// <summary>
  /// Visitors created by SpawnVisitors; they are registered and deregistered together with the
  /// placed items.
  /// </summary>
  private List<VisitorHatchimal> visitors = new List<VisitorHatchimal>();
  /// <summary>
  /// The time away found in the save, spent in PostLoad, once the items have started and their
  /// money generators hear the interactions.
  /// </summary>
  private TimeSpan afkTime = TimeSpan.Zero;

  /// <summary>
  /// Not owned here: each access reads the live dictionary from the OutdoorMaster singleton.
  /// </summary>
  Dictionary<Landscape.GridPlotIDs, OutdoorMaster.PlotObjects> plotObjects
  {
    get { return OutdoorMaster.instance.plotData; }
  }

  /// <summary>
  /// Indexes the dictionary directly, so an id with no entry throws KeyNotFoundException.
  /// GetPlotUnlockedStatus screens out Invalid before calling this.
  /// </summary>
  public PlacementItemLandscapePlot GetPlotLocator(Landscape.GridPlotIDs _plotID)
  {
    return plotObjects[_plotID].plot;
  }

  public override EnvironmentTypes CurrentEnvironmentType
  {
    get { return EnvironmentTypes.Outdoor; }
  }

  protected override Camera MyCamera
  {
    get { return GameMaster.PinchZoom.ChildCamera; }
  }

  /// <summary>
  /// Static access goes through GameMaster's landscape manager, not through any particular
  /// instance.
  /// </summary>
  public static LandscapeGridBlock GridBlockPrefab
  {
    get { return GameMaster.PlacementManagerLandscape.gridBlockPrefab; }
  }

  public bool CanPlaceBuilding
  {
    get { return buildingCount < GetMaxBuildingCount(); }
  }

  /// <summary>
  /// Returns the current count held in buildingCount; the limit itself comes from
  /// GetMaxBuildingCount.
  /// </summary>
  public int MaxBuildingCount
  {
    get { return buildingCount; }
  }

  public static int PlotsUnlocked
  {
    get { return (int)nextPlotToUnlock; }
  }

  #region Setup & Teardown
  /// <summary>
  /// Caches the giggle tree so the limit checks below can read its level. The highlight arrows are
  /// created hidden, and every landscape overlay starts hidden.
  /// </summary>
  protected override void PostAwake()
  {
    base.PostAwake();
    myGiggleTree = OutdoorMaster.instance.giggleTree;
    BGMusicManager.SetMusic(BGMusicManager.Music.Outdoor);

    SpawnHighlightArrows();
    SetOverlayVisibility(false);
  }

  protected override void PostEnable()
  {
    // Without a PanelManager, the menu setup and the camera restore below are both skipped.
    if (!PanelManager.Instance)
    {
      DebugConsole.Log("PanelManager instance is null, PlacementManagerLandscape OnEnable skipped!");
      return;
    }

    // Only disable the UI if not going to the mini game. Then we should keep it hidden the entire time until returning
    if (!PanelManager.Instance.IsScreenEnabled(PanelID.MiniGameSelect))
    {
      UIMaster.ShowLandscapeHUD(false);
    }
    // Setup Menus
    UIMaster.MainMenu.SetButtonsState(UI_MainMenu.ButtonStates.Enabled,
        UI_MainMenu.Buttons.Settings |
        UI_MainMenu.Buttons.Profile |
        UI_MainMenu.Buttons.CodeScanning |
        UI_MainMenu.Buttons.Goals |
        UI_MainMenu.Buttons.Shop |
        UI_MainMenu.Buttons.Minigames |
        UI_MainMenu.Buttons.Placements |
        UI_MainMenu.Buttons.Currency_PlayerLvl |
        UI_MainMenu.Buttons.Currency_Visitors |
        UI_MainMenu.Buttons.Currency_Regular |
        UI_MainMenu.Buttons.Currency_Premiums |
        UI_MainMenu.Buttons.Screenshot |
        UI_MainMenu.Buttons.Achievements |
        UI_MainMenu.Buttons.Currency_VIP);

    UIMaster.MainMenu.SetButtonsState(UI_MainMenu.ButtonStates.Off,
        UI_MainMenu.Buttons.GoToOutdoor |
        UI_MainMenu.Buttons.Customize);



    // set camera pos
    if (!GameMaster.PinchZoom.IsSnapping())
    {
      // Only the x key is tested, because PostDisable writes all three axes together. With no
      // saved position, the camera starts on the giggle tree. The whole restore is skipped while
      // the camera is snapping, so a running snap is not overridden.
      Vector3 pos;
      if (PlayerPrefs.HasKey(playerPrefsLastCamPosPrefix + "x"))
      {
        pos.x = PlayerPrefs.GetFloat(playerPrefsLastCamPosPrefix + "x");
        pos.y = PlayerPrefs.GetFloat(playerPrefsLastCamPosPrefix + "y");
        pos.z = PlayerPrefs.GetFloat(playerPrefsLastCamPosPrefix + "z");
      }
      else
      {
        pos = OutdoorMaster.instance.giggleTree.transform.position;
      }
      GameMaster.PinchZoom.SetPositionImmediately(pos);
    }
  }

  protected override void PostStart()
  {
    // The order sets priority: a pending egg hatch comes first, the daily reward is checked only
    // when there is no hatch, and forced consumption runs only when no daily reward was given.
    base.PostStart();

    // This check has be done in start because the FTUEManager is not initialized in Awake.
    GameMaster.FTUEManager.CheckStartNextChapter();
    UIMaster.MainMenu.RefreshGoalStatus();

    // incentive to see landscape
    if (MinigameManager.HasPendingEggHatch())
    {
      MinigameManager.InitiateEggHatchingFromReward();
    }
    else if (UI_DailyLogin.CheckAndGiveDailyReward() == false) // If we didnt get a daily reward, check for lost items
    {
      GameMaster.InventoryManager.CheckForForceConsumeItems();
    }
  }

  protected override void PostDisable()
  {
    // Ends all 3D flyouts and closes the landscape and inventory screens. The camera position is
    // then written and flushed with PlayerPrefs.Save, so it survives a restart.
    base.PostDisable();
    GameMaster.Flyout3DManager.ForceEndAll();

    if (PanelManager.Instance != null)
    {
      PanelManager.Instance.DisableScreen(PanelID.LandscapeInterface);

      if (PanelManager.Instance.IsScreenEnabled(PanelID.InventorySelection))
      {
        UIMaster.InvSelection.HideInventory();
      }
    }

    // last cam pos
    PlayerPrefs.SetFloat(playerPrefsLastCamPosPrefix + "x", GameMaster.PinchZoom.Position.x);
    PlayerPrefs.SetFloat(playerPrefsLastCamPosPrefix + "y", GameMaster.PinchZoom.Position.y);
    PlayerPrefs.SetFloat(playerPrefsLastCamPosPrefix + "z", GameMaster.PinchZoom.Position.z);
    PlayerPrefs.Save();
  }

  protected override void PostLoad()
  {
    base.PostLoad();
    // The time away is spent here, after base.PostLoad, and then zeroed so that a later PostLoad
    // does not replay it.
    SimulateAFKTime(afkTime);
    afkTime = TimeSpan.Zero;
    // Buildings are counted before the visitors spawn; SpawnVisitors relies on plot states already
    // set during LoadFromPlayerData.
    UpdateBuildingCount();
    SpawnVisitors();

    // Refresh Outdoor count here instead of in the CurrencyBar so it updates properly even while minigames are escaped
    UIMaster.CurrencyBar.UpdateVisitors();

    // LoginTime is treated as a tick count, so the difference is the load duration in ticks.
    TimeSpan totalLoadTime = new TimeSpan(DateTime.Now.Ticks - PlayFabManager.LoginTime);
    string totalSeconds = totalLoadTime.TotalSeconds.ToString();

    // Keyed by the app version, with the seconds string cut to at most five characters:
    // "12.3456789" becomes "12.34", while "7" stays "7".
    Dictionary<string, string> eventPayload = new Dictionary<string, string>
      {
        { Application.version, totalSeconds.Substring(0, Math.Min(5, totalSeconds.Length))}
      };
    GameMaster.SwrveManager.SwrveEvent(SwrveManager.SwrveEvents.First_Load, eventPayload);
  }
  #endregion

  #region Public Functions

  /// <summary>
  /// Returns 0 when there is no tree, which makes CanPlaceBuilding false. A negative level is
  /// clamped to 0, so level -1 reads the level-0 limit.
  /// </summary>
  private int GetMaxBuildingCount()
  {
    if (!myGiggleTree)
    {
      return 0;
    }
    int clampedLevel = Mathf.Max(myGiggleTree.Level, 0);
    return TitleDataManager.GetGiggleTreeLimitData(clampedLevel).limitBuildings;
  }


  public int GetGiggleTreeLevel()
  {
    return myGiggleTree.Level;
  }

  public bool GetIsGiggleTreeMaxLevel()
  {
    return myGiggleTree.Upgrader.IsMaxLevel;
  }

  public bool GiggleTreeCanAffordUpgrade()
  {
    // Returns false when the upgrade has no coin cost. The comparison is strict, so 100 coins
    // against a cost of 100 gives false.
    int? cost = myGiggleTree.Upgrader.UpgradeCost.GetCost(Currency.Coins);
    return cost.HasValue && (CurrencyManager.GetItemCount(Currency.Coins) > cost.Value);
  }

  /// <summary>
  /// Picks the first locked plot in the dictionary's iteration order. If every plot is unlocked,
  /// nextPlotToUnlock is left unchanged.
  /// </summary>
  public void CalculateNextPlot()
  {
    foreach (var kvp in plotObjects)
    {
      PlacementItemLandscapePlot plotLoc = kvp.Value.plot;
      if (plotLoc.IsUnlocked == false)
      {
        nextPlotToUnlock = plotLoc.plotId;
        break;
      }
    }
  }

  /// <summary>
  /// Compares the plot id as an integer with the tree's limitPlot; a limitPlot of 3 allows ids
  /// whose value is 0, 1 or 2.
  /// </summary>
  public bool CanUnlockPlot(Landscape.GridPlotIDs _plotID)
  {
    if (!myGiggleTree)
    {
      return false;
    }
    int clampedLevel = Mathf.Max(myGiggleTree.Level, 0);
    return TitleDataManager.GetGiggleTreeLimitData(clampedLevel).limitPlot > (int)_plotID;
  }

  /// <summary>
  /// Scans levels 0 to MaxLevel-1 for the first one whose limitPlot exceeds the plot id. For limits
  /// 2, 4, 6 and plot value 3, that is level 1, reported as 2 when _displayValue is set. If there
  /// is no tree or no level matches, it returns false with _level at -1.
  /// </summary>
  public bool GetUnlockPlotLevel(Landscape.GridPlotIDs _plotID, out int _level, bool _displayValue = false)
  {
    _level = -1;
    if (!myGiggleTree)
    {
      return false;
    }

    int levels = myGiggleTree.Upgrader.MaxLevel;
    for (int i = 0; i < levels; i++)
    {
      if ((int)_plotID < TitleDataManager.GetGiggleTreeLimitData(i).limitPlot)
      {
        _level = i;
        if (_displayValue)
        {
          _level += 1;
        }
        return true;
      }
    }
    return false;

  }

  /// <summary>
  /// Checks run in order: Invalid gives None, an unlocked plot gives Unlocked, only the next plot
  /// gives Available and only while the tree level allows it, and anything else gives Locked.
  /// </summary>
  public PlacementItemLandscapePlot.PlotStates GetPlotUnlockedStatus(Landscape.GridPlotIDs _plotID)
  {
    if (_plotID == Landscape.GridPlotIDs.Invalid)
    {
      return PlacementItemLandscapePlot.PlotStates.None;
    }

    PlacementItemLandscapePlot plotLoc = GetPlotLocator(_plotID);
    if (plotLoc.IsUnlocked)
    {
      return PlacementItemLandscapePlot.PlotStates.Unlocked;
    }
    else if ((_plotID == nextPlotToUnlock) && CanUnlockPlot(_plotID))
    {
      return PlacementItemLandscapePlot.PlotStates.Available;
    }
    else
    {
      return PlacementItemLandscapePlot.PlotStates.Locked;
    }
  }

  // Refreshes every plot's visuals; kept separate from the unlock logic to avoid repeated updates per unlock
  public void RefreshPlotUI()
  {
    foreach (var kvp in plotObjects)
    {
      kvp.Value.plot.Refresh();
    }
  }

  /// <summary>
  /// The next plot is recalculated before the refresh, so each plot's visuals read the updated
  /// Available state; then every landscape overlay is refreshed.
  /// </summary>
  public void OnPlotUnlocked(Landscape.GridPlotIDs _plotId)
  {
    CalculateNextPlot();
    RefreshPlotUI();

    for (int i = 0; i < this.landscapes.Length; i++)
    {
      this.landscapes[i].RefreshOverlay(true);
    }
  }

  /// <summary>
  /// The result is true exactly when the id equals nextPlotToUnlock.
  /// </summary>
  public bool IsPlotVisible(Landscape.GridPlotIDs _plotId)
  {
    bool visible = false;
    visible = (_plotId == nextPlotToUnlock) || ((_plotId == nextPlotToUnlock) && CanUnlockPlot(_plotId));
    return visible;
  }

  /// <summary>
  /// Relies on CalculateNextPlot having already set nextPlotToUnlock to a plot that has an entry in
  /// the dictionary.
  /// </summary>
  public void FocusOnNextPlot()
  {
    Transform plotTransform = plotObjects[nextPlotToUnlock].plot.transform;
    GameMaster.PinchZoom.StartSnappingTo(plotTransform.position);
  }

  private void SimulateAFKTime(TimeSpan _time)
  {
    GameMaster.CharacterManager.SimulateAFKTime(_time);
  }
  #endregion

  #region Item Logic
  /// <summary>
  /// After the base registration, the item is also added to the landscape named by its
  /// LoadedLandscapeID. GetLandscape returns null for an out-of-range index, and the item then
  /// stays registered only with the base.
  /// </summary>
  internal override int RegisterItem(PlacementItem _item)
  {
    int count = base.RegisterItem(_item);

    PlacementItemLandscape landscapeItem = _item as PlacementItemLandscape;
    Landscape landscape = GameMaster.PlacementManagerLandscape.GetLandscape(landscapeItem.LoadedLandscapeID);
    if (landscape)
    {
      landscape.RegisterItem(_item as PlacementItemLandscape);
    }
    return count;
  }

  internal override bool DeregisterItem(PlacementItem _item)
  {
    bool result = base.DeregisterItem(_item);

    // A hard cast, so any non-landscape item throws here. A missing parent landscape just skips
    // the landscape deregistration.
    PlacementItemLandscape landscapeItem = (PlacementItemLandscape)_item;
    if (landscapeItem.parentLandscape)
    {
      landscapeItem.parentLandscape.DeregisterItem(landscapeItem);
    }
    return result;
  }

  /// <summary>
  /// Plots and visitors are not placed items, so they get their register and deregister calls here,
  /// alongside the base items.
  /// </summary>
  protected override void ReregisterAllItems()
  {
    base.ReregisterAllItems();
    foreach (var kvp in plotObjects)
    {
      kvp.Value.plot.OnRegister();
    }
    foreach (VisitorHatchimal visitor in visitors)
    {
      visitor.OnRegister();
    }
  }

  protected override void DeregisterAllItems()
  {
    base.DeregisterAllItems();
    foreach (var kvp in plotObjects)
    {
      kvp.Value.plot.OnDeregister();
    }
    foreach (VisitorHatchimal visitor in visitors)
    {
      visitor.OnDeregister();
    }
  }

  /// <summary>
  /// The guard keeps a repeated call from creating a second set of arrows.
  /// </summary>
  private void SpawnHighlightArrows()
  {
    if (highlightArrows != null)
    {
      return;
    }

    highlightArrows = Instantiate(highlightArrowPrefab);
    highlightArrows.Init(this);
    highlightArrows.gameObject.SetActive(false);
  }

  protected override void SetStatePlacingItem()
  {
    // The item's cells are marked Free before the state change, so its old footprint no longer
    // counts as occupied while it moves. Arrows attach only to items that snap to the grid.
    PlacementItemLandscape plItem = (PlacementItemLandscape)touchContext;
    plItem.parentLandscape.MarkGrid(plItem, Landscape.GridStates.Free);
    base.SetStatePlacingItem();

    SetOverlayVisibility(true);
    if (plItem.SnapToGrid)
    {
      highlightArrows.AttachTo(plItem);
    }
  }

  public void SetOverlayVisibility(bool _toggle)
  {
    for (int i = 0; i < landscapes.Length; i++)
    {
      landscapes[i].SetOverlayVisible(_toggle);
    }
  }

  /// <summary>
  /// On a successful drop, the arrows detach and the placement effect plays 0.35 units above the
  /// item. A rejected drop leaves the arrows attached.
  /// </summary>
  public void ItemDropped(PlacementItemLandscape _item)
  {
    PlacementItemLandscape lsItem = _item;
    // Items that don't snap to the grid are always accepted. Snapping items whose cells are not
    // Free are dropped as not placed.
    if (lsItem.parentLandscape.CanPlaceHere(_item) == Landscape.GridStates.Free ||
        !lsItem.SnapToGrid)
    {
      lsItem.parentLandscape.ItemDropped(lsItem, true);

      highlightArrows.Detach();

      Vector3 pos = _item.transform.position;
      pos.y += 0.35f;
      PlayPlacementPFX(pos);
    }
    else
    {
      lsItem.parentLandscape.ItemDropped(lsItem, false);
    }
  }

  public override void UpdateSelectedItemsMovement()
  {
    base.UpdateSelectedItemsMovement();
    // Snapping runs after the base movement, so the snapped position replaces the raw drag
    // position on every update.
    SnapItemPosToGrid();
  }

  public void UpdateBuildingCount()
  {
    buildingCount = 0;
    foreach (PlacementItem item in AllPlacedItems)
    {
      if (item.InvItem.ItemInfo.ItemClass == ItemTypes.Building)
      {
        ++buildingCount;
      }
    }
  }

  /// <summary>
  /// The spawn is deferred so the data strings can be filled first: "b" holds the inventory
  /// instance id, "c" the JSON landscape index (2 becomes "2") and "d" the grid position. An
  /// out-of-range _landscapeIndex throws at the array access.
  /// </summary>
  public PlacementItemLandscape SpawnItemOutdoor(InventoryItem _itemSpawnData, int _landscapeIndex, Vector2Int _gridPos, PlacementItem.ItemFlags _flags = PlacementItem.ItemFlags.None)
  {
    ItemSpawnData spawnData = new ItemSpawnData();
    spawnData.deferred = true;
    PlacementItemLandscape item = SpawnIndependentItem(_itemSpawnData.ItemInfo, landscapes[_landscapeIndex].transform, spawnData).GetComponent<PlacementItemLandscape>();

    Dictionary<string, string> dataStrings = new Dictionary<string, string>();
    dataStrings["b"] = _itemSpawnData.InstanceId;
    dataStrings["c"] = JsonConvert.SerializeObject(_landscapeIndex);
    dataStrings["d"] = HatchiConvert.Vector2IntToString(_gridPos);

    item.FinishSpawning(dataStrings);
    return item;
  }

  /// <summary>
  /// Landscapes with no buildable plots are skipped. The others get NumberOfVisitors for each
  /// unlocked target plot, so 2 per plot with 3 unlocked plots gives 6 visitors, each a random
  /// default character placed at a random point on that landscape's mesh.
  /// </summary>
  private void SpawnVisitors()
  {
    int visitorsPerPlot = CharacterManager.NumberOfVisitors;
    InventoryFilter filter = new InventoryFilter();
    filter.SetItemTypeFilter(ItemTypes.Character);
    ItemData[] fullCharList = GameMaster.InventoryManager.FilterItemDefaults(filter).ToArray();

    for (int i = 0; i < landscapes.Length; i++)
    {
      if (landscapes[i].GetBuildablePlotCount <= 0)
      {
        continue;
      }

      int unlockedPlots = 0;
      for (int g = 0; g < landscapes[i].TargetPlotIDs.Count; g++)
      {
        if (GetPlotUnlockedStatus(landscapes[i].TargetPlotIDs[g]) == PlacementItemLandscapePlot.PlotStates.Unlocked)
        {
          unlockedPlots++;
        }
      }

      int charCount = visitorsPerPlot * unlockedPlots;
      for (int j = 0; j < charCount; j++)
      {
        ItemData dummyData = fullCharList[UnityEngine.Random.Range(0, fullCharList.Length)];

        GameObject characterInstance = GameMaster.CharacterManager.GetCharacterPrefabVisitor();
        VisitorHatchimalOutdoor character = Instantiate(characterInstance).GetComponent<VisitorHatchimalOutdoor>();

        Transforms.ParentAndResetTransform(character.transform, landscapes[i].transform);
        character.transform.position = landscapes[i].GetRandomPointOnMesh();
        character.Init(dummyData, landscapes[i]);

        visitors.Add(character);
      }
    }

  }

  /// <summary>
  /// The arrows detach and the parent landscape is told about the removal before the base destroys
  /// the item.
  /// </summary>
  public override void DestroyItem(PlacementItem _placementItem)
  {
    PlacementItemLandscape placementItem = (PlacementItemLandscape)_placementItem;
    highlightArrows.Detach();

    if (placementItem.parentLandscape)
    {
      placementItem.parentLandscape.ItemDestroyed(placementItem);
    }

    base.DestroyItem(_placementItem);
  }

  public override void DestroySelectedItem()
  {
    // A hard cast of touchContext, so the selection must be a landscape item.
    PlacementItemLandscape selectedPlacementItem = (PlacementItemLandscape)touchContext;
    DestroyItem(selectedPlacementItem);
  }

  /// <summary>
  /// Does nothing unless a touched item snaps to the grid. Otherwise it clamps and snaps the item
  /// to its landscape, then sets the arrows to Normal on Free cells and to Blocked otherwise.
  /// </summary>
  private void SnapItemPosToGrid()
  {
    if (!TouchedPlacementItem)
    {
      return;
    }

    PlacementItemLandscape item = (PlacementItemLandscape)touchContext;
    if (!item.SnapToGrid)
    {
      return;
    }

    item.parentLandscape.ClampAndSnapPos(item);

    if (item.parentLandscape.CanPlaceHere(item) == Landscape.GridStates.Free)
    {
      highlightArrows.SetState(LandscapeHighlightArrows.States.Normal);
    }
    else
    {
      highlightArrows.SetState(LandscapeHighlightArrows.States.Blocked);
    }
  }

  public void MovedItemToUI()
  {
    // The touch context is cleared before going Idle, so the idle state holds no reference to the
    // item moved to the UI.
    touchContext = null;
    SetState(States.Idle);
  }

  #endregion

  #region Utility

  /// <summary>
  /// An unknown landscape returns 0, the same result as the first landscape.
  /// </summary>
  public int GetLandscapeIndex(Landscape _landscape)
  {
    for (int i = 0; i < landscapes.Length; i++)
    {
      if (_landscape == landscapes[i])
      {
        return i;
      }
    }
    return 0;
  }

  public Landscape GetLandscape(int _landscapeIndex)
  {
    if (!HatchiUtils.IsValidIndex(landscapes, _landscapeIndex))
    {
      return null;
    }
    return landscapes[_landscapeIndex];
  }

  /// <summary>
  /// Snaps the camera to the first landscape with a matching id, and does nothing if none matches.
  /// </summary>
  public void FocusOnLandscape(Landscape.LandscapeIDs _landscapeID)
  {
    for (int i = 0; i < landscapes.Length; i++)
    {
      if (landscapes[i].landscapeId == _landscapeID)
      {
        GameMaster.PinchZoom.StartSnappingTo(landscapes[i].transform.position);
        break;
      }
    }
  }

  /// <summary>
  /// Buildings are refused with MaxHouses once the tree limit is reached; every other check is left
  /// to the base.
  /// </summary>
  public override CantPlaceReason CanSpawnItem(ItemData _item)
  {
    // assume item exists
    if (_item.ItemClass == ItemTypes.Building &&
        !GameMaster.PlacementManagerLandscape.CanPlaceBuilding)
    {
      return CantPlaceReason.MaxHouses;
    }

    return base.CanSpawnItem(_item);
  }

  public void SelectGiggleTree()
  {
    myGiggleTree.Selected();
  }



  /// <summary>
  /// Makes the source fully 3D, with no Doppler effect and a linear fall-off up to the character
  /// database's rolloff distance. A null audio object is left untouched.
  /// </summary>
  private static void SetAudioToSpatial(ref AudioObject _audio)
  {
    if (_audio)
      {
      _audio.primaryAudioSource.spatialBlend = 1f;
      _audio.primaryAudioSource.dopplerLevel = 0f;
      _audio.primaryAudioSource.rolloffMode = AudioRolloffMode.Linear;
      _audio.primaryAudioSource.maxDistance = DataLoader.CharacterDatabase.talkingAudio3DRolloff;
    }
  }

  /// <summary>
  /// Both overloads start playback first and then switch the returned object to spatial settings.
  /// </summary>
  public static AudioObject PlayAudioSpatial(string _name, Transform _target, float _volume, float delay = 0f)
  {
    AudioObject audioObj = AudioController.Play(_name, _target, _volume, delay);
    SetAudioToSpatial(ref audioObj);
    return audioObj;
  }

  public static AudioObject PlayAudioSpatial(string _name, Transform _target)
  {
    AudioObject audioObj = AudioController.Play(_name, _target);
    SetAudioToSpatial(ref audioObj);
    return audioObj;
  }

  public override void Set3DWorldVisibility(bool _visible)
  {
    // Turn off all world rendering by deactivating the scene root
    Transform transform = this.transform;
    // Walks up to the top transform and toggles the whole scene through that root.
    while (transform.parent != null)
    {
      transform = transform.parent;
    }

    transform.gameObject.SetActive(_visible);

    // Character manager is not a child so it must be turned off separately
    GameMaster.CharacterManager.gameObject.SetActive((_visible));
  }

  protected override void OnItemModified(PlacementItem _item, PlacementModification _modification)
  {
    PlacementItemLandscape plItem = (PlacementItemLandscape)_item;
    // The custom data is serialized before the dictionary is rewritten, so the PlayFab events get
    // the snapshot. CustomSave sends the raw JSON string, while the others send the dictionary
    // holding it.
    Dictionary<string, string> customData = _item.GetCustomSaveData();

    string serializedCustomData = string.Empty;
    if (customData != null)
    {
      serializedCustomData = JsonConvert.SerializeObject(customData);
    }

    // customData is cleared and refilled, so the item's own dictionary now holds only the
    // serialized snapshot under "f". A null customData is replaced with a new dictionary.
    if (customData == null)
    {
      customData = new Dictionary<string, string>();
    }
    customData.Clear();
    customData["f"] = serializedCustomData;

    switch (_modification)
    {
      case PlacementModification.Placed:
        GameMaster.InventoryManager.SetItemPlaced(_item.InvItem.InstanceId_Hash, 1);

        PlayFabEvent_PlaceItemOutdoors evPlace = new PlayFabEvent_PlaceItemOutdoors(plItem.WorldInstanceID, plItem.InvItem.InstanceId, plItem.gridPos, plItem.LoadedLandscapeID, customData);
        PlayFabManager.AddEvent(evPlace);
        break;
      case PlacementModification.Moved:
        PlayFabEvent_MoveItemOutdoors evMove = new PlayFabEvent_MoveItemOutdoors(plItem.WorldInstanceID, plItem.gridPos, plItem.LoadedLandscapeID, customData);
        PlayFabManager.AddEvent(evMove);
        break;
      case PlacementModification.Removed:
        GameMaster.InventoryManager.SetItemUnplaced(_item.InvItem.InstanceId_Hash, 1);

        PlayFabEvent_RemoveItem evRemove = new PlayFabEvent_RemoveItem(plItem.WorldInstanceID);
        PlayFabManager.AddEvent(evRemove);
        // The exact-type test leaves out subclasses of PlacementItemLandscapeHouse. A save happens
        // on the fourth removal and on every removal after it until OnGameSaved resets the
        // counter.
        if (_item.GetType() == typeof(PlacementItemLandscapeHouse))
        {
          ++housesRemoved;
          if (housesRemoved > 3)
          {
            GameMaster.instance.Save();
          }
        }
        break;
      case PlacementModification.CustomSave:
        PlayFabEvent_CustomSave evSave = new PlayFabEvent_CustomSave(plItem.WorldInstanceID, serializedCustomData);
        PlayFabManager.AddEvent(evSave);
        break;
    }
  }

  public override void OnGameSaved()
  {
    base.OnGameSaved();
    housesRemoved = 0;
  }

  protected override void DownloadInstance(Action<RetrieveSaveDataResult> _complete, Action<HatchiPlayFabError> _failed)
  {
    PlayerDataManager.DownloadSaveData(EnvironmentTypes.Outdoor, _complete, _failed);
  }

  #endregion

  #region Save & Load
  /// <summary>
  /// Saves the tree data and the server time in milliseconds, plus each plot's save string in a
  /// JSON dictionary keyed by plot id. LoadFromPlayerData reads these same three keys back.
  /// </summary>
  public override void GetWorldCustomData(ref Dictionary<string, string> _data)
  {
    // NOTE - Only mutable data goes here, ie things that can change and are non-inventory!!
    _data["GiggleTree"] = myGiggleTree.GetSaveData();
    _data["LastRecordedTime"] = PlayFabManager.ServerNowMiliseconds.ToString();

    Dictionary<Landscape.GridPlotIDs, string> plotData = new Dictionary<Landscape.GridPlotIDs, string>();
    foreach (var kvp in plotObjects)
    {
      PlacementItemLandscapePlot plot = plotObjects[kvp.Key].plot;
      plotData.Add(kvp.Key, plot.GetSaveData());
    }
    _data["Plots"] = JsonConvert.SerializeObject(plotData);
  }

  public override void LoadFromPlayerData()
  {
    // Defaults to now, then to the server time once a save exists; LastRecordedTime, if present,
    // replaces it as milliseconds after EpochTime. Without it, the time away is roughly zero.
    DateTime lastSavedTime = DateTime.Now;
    if (PlayerDataManager.HatchPlayerData.outdoorSaveData != null)
    {
      OutdoorSaveData save = PlayerDataManager.HatchPlayerData.outdoorSaveData;
      if (save != null)
      {
        foreach (var entry in save.allItems)
        {
          Dictionary<string, string> data = entry.Value;
          // Each saved entry is looked up in the inventory by its "b" id and respawned
          // immediately, marked as coming from a load.
          InventoryItem invItem = GameMaster.InventoryManager.Get(data["b"]);

          ItemSpawnData spawnData = new ItemSpawnData();
          spawnData.fromLoad = true;
          spawnData.deferred = false;
          spawnData.saveData = data;

          GameMaster.PlacementManager.SpawnItem(invItem, transform, spawnData);
        }

        // instance data
        OutdoorInstanceData instanceData = save.instanceData;
        Dictionary<string, string> customData = instanceData.customData;
        lastSavedTime = PlayFabManager.ServerNowTime;

        string gtSave = null;
        Dictionary<Landscape.GridPlotIDs, string> plotSaves = new Dictionary<Landscape.GridPlotIDs, string>();
        if (customData != null)
        {
          if (customData.ContainsKey("LastRecordedTime"))
          {
            long milis = JsonConvert.DeserializeObject<long>(customData["LastRecordedTime"]);
            lastSavedTime = PlayFabManager.EpochTime.AddMilliseconds(milis);
          }
          if (customData.ContainsKey("GiggleTree"))
          {
            gtSave = customData["GiggleTree"];
          }
          if (customData.ContainsKey("Plots"))
          {
            plotSaves = JsonConvert.DeserializeObject<Dictionary<Landscape.GridPlotIDs, string>>(customData["Plots"]);
          }
        }

        if (myGiggleTree)
        {
          myGiggleTree.Init(gtSave);
        }

        foreach (var kvp in plotObjects)
        {
          PlacementItemLandscapePlot plot = kvp.Value.plot;
          // A plot missing from the save gets null, and so does the tree when there is no
          // "GiggleTree" entry.
          string plotSave = plotSaves.ContainsKey(kvp.Key) ? plotSaves[kvp.Key] : null;
          plot.Init(plotSave);
        }
      }

      // skipping this logic if time is 0, aka new server data
      if (save != null && lastSavedTime.ToBinary() > 0)
      {
        afkTime = PlayFabManager.ServerNowTime - lastSavedTime;
      }
    }

    // Landscapes load, items re-register and the next plot is calculated even when there is no
    // outdoor save.
    for (int i = 0; i < landscapes.Length; ++i)
    {
      landscapes[i].Load();
    }

    ReregisterAllItems();

    CalculateNextPlot();
  }
  #endregion
}
