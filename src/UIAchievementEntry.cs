/*
 * One row of the achievements list, bound to one HatchiAchievement. Init unhooks any earlier
 * achievement, spawns one star per MaxStars, fills texts, slider, images and star states through
 * Refresh, and subscribes to onCollected. When that event arrives, the row plays its Reset
 * animation, adds the rewards to the account using the reward label's position, and refreshes.
 * OnDestroy unsubscribes, so the achievement stops calling a destroyed row.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;


public class UIAchievementEntry : MonoBehaviour {

	//----------------------------------------------------------------------------------
	//These don't have queries
	[Header( "Heirarchy - Common" )]
	[SerializeField] private Animator animator = null;

	[SerializeField] private UILocLabelBase achievementNameText = null;
	[SerializeField] private UILocLabelBase achievementDescriptionText = null;
	[SerializeField] private UnityEngine.UI.Slider achievementProgressSlider = null;
	[SerializeField] private UILocLabelBase txtRewardAmount = null;
	[SerializeField] private SuperButton claimButton = null;

	[Header( "Hierarchy - Specific" )]
	[SerializeField] private GameObject completedRoot = null;
	[SerializeField] private GameObject prestigeRoot = null;

	[SerializeField] private Image medalImage = null;
	[SerializeField] private Image rewardImage = null;

	[Header( "Stars" )]
	[SerializeField] private Transform starsRoot = null;
	[SerializeField] private GameObject starsPrefab = null;


	//---------------------------------------------------------------------------------------------
	// Member Variables
	//---------------------------------------------------------------------------------------------
	private HatchiAchievement			achievement = null;

	/// <summary>
	/// One star Animator per possible star, in order; the star at index i is lit when StarsAchieved
	/// is greater than i.
	/// </summary>
	private List<Animator> stars = new List<Animator>();


	//---------------------------------------------------------------------------------------------
	// Functions - Public
	//---------------------------------------------------------------------------------------------
	void Awake() {
		// Achievement is only set here when Awake runs after Init, as when the row was created
		// inactive and activated later.
		if( achievement != null ) {
			for( int i = 0; i < stars.Count; ++i ) {
				// For example, with 2 stars achieved out of 3, stars 0 and 1 play OnIdle and star
				// 2 plays Idle.
				stars[i].Play( achievement.StarsAchieved > i ? "OnIdle" : "Idle" );
			}
		}
	}

	public void Init( HatchiAchievement _achieve ) {
		// Remove old events
		if( achievement != null ) {
			// Unhook first, so collecting the previous achievement no longer updates this row.
			achievement.onCollected -= AchievementCollected;
		}

		achievement = _achieve;
		// Stars must exist before Refresh, which plays an animation on each one.
		SpawnStars();
		Refresh();

		// Register new
		_achieve.onCollected += AchievementCollected;
	}   

	private void Refresh() {
		if( achievement == null ) {
			return;
		}

		// Texts
		achievementNameText.SetNewLocID( achievement.Data.nameId, true );
		achievementDescriptionText.SetNewLocID( achievement.Data.descriptionId );
		achievementDescriptionText.SetSubstituteStrings( achievement.GetLocSubstrings() );
		achievementProgressSlider.value = achievement.Progress / achievement.CollectionProgress;

		// Images
		rewardImage.sprite = achievement.RewardIcon;
		medalImage.sprite = DataLoader.GlobalResources.GetAchievementMedalSprite( achievement.StarsAchieved );

		// Raw values
		txtRewardAmount.SetTextDirectly( achievement.RewardAmount.ToString() );
		completedRoot.SetActive( achievement.HasPendingRewards );
		// The prestige marker appears once every available star has been earned.
		prestigeRoot.SetActive( achievement.StarsAchieved >= GameMaster.AchievementManager.MaxStars );
		
		for( int i = 0; i < stars.Count; ++i ) {
			stars[i].Play( achievement.StarsAchieved > i ? "OnIdle" : "Idle" );
		}
	}

	//---------------------------------------------------------------------------------------------
	// Functions - Local
	//---------------------------------------------------------------------------------------------
	public void OnClicked() {
		achievement.Collect();
		// Blocks further presses on this row after collecting; nothing here turns it back on.
		claimButton.interactable = false;
	}

	void SpawnStars() {
		// Spawn in all the stars
		stars.Clear();
		for( int i = 0; i < GameMaster.AchievementManager.MaxStars; ++i ) {
			// One star per MaxStars, parented under starsRoot.
			GameObject starEntry = GameObject.Instantiate( starsPrefab, starsRoot );
			var star = starEntry.GetComponent<Animator>();
			star.Play( "Idle" );
			stars.Add( star );
		}
	}

	private void AchievementCollected( CollectAchievementResult _result ) {
		// The animator is switched on before playing Reset.
		animator.enabled = true;
		animator.Play( "Reset" );

		// The rewards are added together with the world position of the reward label.
		_result.rewards.AddItemsToAccount( txtRewardAmount.transform.position );

		// Safeguard for animations not calling the complete event
		Refresh();
	}

	public void ResetAnimComplete() {
		// Asks the achievements screen to refresh its list.
		UIMaster.AchievementsScreen.Refresh();
	}

	//---------------------------------------------------------------------------------------------
	void OnDestroy() {
		// Remove old events
		if( achievement != null ) {
			// Unsubscribing stops the achievement from calling back into a destroyed row.
			achievement.onCollected -= AchievementCollected;
		}
	}
}
