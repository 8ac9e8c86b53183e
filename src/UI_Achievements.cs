/*
 * Builds the achievements screen each time it is enabled or Refresh is called. It destroys every
 * existing row, then creates a new UIAchievementEntry for each active achievement. Achievements
 * with pending rewards go under collectableRoot and the rest under achievementListRoot. Each root
 * is shown only if it received a row. achievementEntries keeps the rows in achievement order so
 * the next refresh can destroy them.
 */
using UnityEngine;


public class UI_Achievements : MonoBehaviour
{
	//---------------------------------------------------------------------------------------------
	// Inspector Variables - - - - -
	//---------------------------------------------------------------------------------------------
	[SerializeField] private Transform collectableRoot = null;
	[SerializeField] private Transform achievementListRoot = null;

	[SerializeField] private UIAchievementEntry achievementEntryPrefab = null;

	//---------------------------------------------------------------------------------------------
	// Member Variables - - - - -
	//---------------------------------------------------------------------------------------------
	private UIAchievementEntry[] achievementEntries		 = null;


	//---------------------------------------------------------------------------------------------
	// Functions - - - - -
	//---------------------------------------------------------------------------------------------
	void OnEnable() {
		Refresh();
	}

	public void Refresh()
	{
		// Remove all the client-side current entries
		RemoveAllEntries();

		// Get and display all the achievements and rewards
		HatchiAchievement[] achievements = GameMaster.AchievementManager.GetActiveAchievements();
		// Sized to the achievement count; AddAchievementEntry fills slot i.
		achievementEntries = new UIAchievementEntry[achievements.Length];

		int readyCount = 0;
		int lockedCount = 0;

		for( int i = 0; i < achievements.Length; ++i ) {

			bool claimable = achievements[i].HasPendingRewards;

			// Each achievement counts toward exactly one of the two totals.
			readyCount += claimable ? 1 : 0;
			lockedCount += claimable ? 0 : 1;

			var rootAchievement = claimable ? collectableRoot : achievementListRoot;

			AddAchievementEntry( i, achievements[i], rootAchievement );

			// This runs inside the loop, so with no active achievements both roots keep their
			// previous visibility.
			collectableRoot.gameObject.SetActive( readyCount > 0 );
			achievementListRoot.gameObject.SetActive( lockedCount > 0 );

		}
	}

	private void RemoveAllEntries()
	{
		if( achievementEntries != null ) {
			for( int i = 0; i < achievementEntries.Length; ++i ) {
				// Destroys the whole row object, not just the component.
				GameObject.Destroy( achievementEntries[i].gameObject );
			}
		}
		achievementEntries = null;
	}

	private void AddAchievementEntry( int _index, HatchiAchievement _achievement, Transform _root )
	{
		UIAchievementEntry newEntry = GameObject.Instantiate( achievementEntryPrefab, _root );
		newEntry.Init( _achievement );
		// The slot index matches the achievements array.
		achievementEntries[_index] = newEntry;
	}
}
