using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Level up popup script
/// </summary>
public class UI_PlayerLevelUp : UI_PlayerLevel, IPageScroll
{
    [SerializeField]
    private UI_ScrollPages scrollPage;

    private List<ItemData> filteredItems = new List<ItemData>();

	//This value doesn't update as the current level changes.
	//It's increments rely on direct user input in the form of adding additional levels.
    public int levelIncrement;

	/// <summary>
	/// Reads the shared instance through UIMaster, not any particular component.
	/// </summary>
	public static bool HasLeveledUp { get { return UIMaster.PlayerLevelUp.levelIncrement > 0; } }

	private void Awake()
    {
        this.scrollPage.Init(this);
        AudioController.Play("UI_LevelUpScreen");
    }
    protected override void InitData()
    {
        base.InitData();

        // Reset runs after base.InitData, so UpdateItemFilter inside it still sees the previous
        // increment.
        this.levelIncrement = 0;
    }

    public void AddLevel()
    {
        this.levelIncrement++;
    }

    protected override void SpawnItems()
    {
        this.filteredItems = GameMaster.InventoryManager.FilterItemDefaults(filter, null);

        this.scrollPage.ResetPage(true, -1);
    }
    protected override void UpdateItemFilter()
    {
		filter.Clear();
		// Covers the levels just gained, e.g. level 7 with increment 3 filters levels 5 to 7; an
		// increment of 0 gives 8 to 7.
		filter.SetLevelRangeFilter(PlayerProfileManager.CurrentLevel - (levelIncrement - 1), PlayerProfileManager.CurrentLevel);
	}

	/// <summary>
	/// This is an awful piece of stopgap code that exists as the exit button on this popup.
	/// Assumptions are made that now that the player has levelled up there are now potentially
	/// additional goals available to complete.  In theory we should only need to refresh goals
	/// if that is the case, but for now we are just no matter what as a dirty hack to ensure
	/// that goals are assigned when earned. Otherwise it can become quite confusing to players.
	/// 
	/// This needs to be fleshed out better through server driven goal tracking, since the client
	/// always trusts that its been assigned new appropriate goals when new events are uploaded.
	/// </summary>

	public void CloseAndSyncGoals()
	{
		//Assumes level up flow always comes from Inventory so we just show the spinning blocker.
		UIMaster.SpinningBlocker.Show(LocIDs.None);

		// The popup closes only in a callback, so the blocker stays up until the refresh succeeds
		// or fails.
		GameMaster.PlayFabManager.RefreshGoalData(RefreshedGoals, RefreshGoalsFailed);
	}
	private void RefreshedGoals(RefreshGoalDataResult _result)
	{
		// Chapters are added before the popup closes so goals are present on return.
		GoalSystem.ChaptersAddedFromPlayFab(_result.newChapters);

		UIMaster.SpinningBlocker.Hide();
		PanelManager.Instance.DisableScreen(PanelID.PlayerLevelUp);
	}
	private void RefreshGoalsFailed(HatchiPlayFabError _error)
	{
		UIMaster.SpinningBlocker.Hide();

		HatchiErrorUtils.DisplayGenericCategorizedError(_error);
		PanelManager.Instance.DisableScreen(PanelID.PlayerLevelUp);
	}

	#region IPageScroll Interface

	public void PopulatePagesItem(GameObject _instances, int _itemIndex)
	{
        UI_ButtonBase itemButton = _instances.GetComponent<UI_ButtonBase>();
        // Index comes from the page scroller and is bounded by GetPagesItemCount.
        itemButton.Init(new UI_ButtonBase.ButtonInitData(null, this.filteredItems[_itemIndex]));
	}
	public int GetPagesItemCount()
	{
        return this.filteredItems.Count;
	}

	#endregion
}
