/*
 * Shows the Giggle Tree's current level and, unless the tree is at its maximum level, the coin
 * cost of the next upgrade and how the plot and building limits would change. RefreshUI runs on
 * every enable, which also starts the ambient sound; disabling stops it. Level data is read from
 * title data once and cached. Upgrade presses go to the outdoor tree object's TryUpgrade, and this
 * component does not refresh itself afterwards, so RefreshUI must be called again for the display
 * to change.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Outdoor UI for increasing the Giggle Tree level and limits.
/// </summary>
public class UI_GiggleTree : MonoBehaviour
{
    [Header("Level/XP")]
	[SerializeField] private TMP_Text currentLevelText = null;

	[Header("Upgrade Buttons")]
	[SerializeField] private Text txtCost = null;

	[Header("Upgrade Values")]
	[SerializeField] private GiggleTreeLimitCard limitCardPlot = null;
	[SerializeField] private GiggleTreeLimitCard limitCardBuild = null;

	[Header("Audio")]
	[SerializeField] private string ambientSound = null;
	[SerializeField] private GameObject maxRoot = null;
	[SerializeField] private GameObject[] disableOnMax = null;

	[System.Serializable]
	private class GiggleTreeLimitCard
	{
		public GameObject limitCard;
		public Image limitImg;
		public Text limitNow;
		public Text limitNew;
	}

	private UpgradeLevelData[] levelData;
	/// <summary>
	/// Fetched on first read and then kept for this component's lifetime, so later changes to title
	/// data are not picked up.
	/// </summary>
	private UpgradeLevelData[] LevelData
	{
		get
		{
			if (levelData == null)
			{
				levelData = TitleDataManager.GetUpgradeData(UpgradeTypes.GiggleTree).LevelData;
			}

			return levelData;
		}
	}

	private void OnEnable()
	{
		RefreshUI();
		AudioController.Play(ambientSound);
	}

	private void OnDisable()
	{
		AudioController.Stop(ambientSound);
	}

	public void RefreshUI()
	{
		// Show the player's level as our reference.
		int playerLevelIndex = PlayerProfileManager.CurrentLevel;

		// Populate the UI with this data...

		// Level Header display (1 Based)
		int treeLevelIndex = GameMaster.PlacementManagerLandscape.GetGiggleTreeLevel();
		// The tree level is zero-based, so index 0 is shown as "1".
		currentLevelText.text = (treeLevelIndex + 1).ToString();

		bool isMax = GameMaster.PlacementManagerLandscape.GetIsGiggleTreeMaxLevel();
		// Set upgrade cost.
		if (!isMax)
		{
			// The cost stored at the current level's index is the price of moving to the next
			// level; for example, at index 2 the coin cost of entry 2 is shown. LevelData must
			// have an entry at this index whenever the tree is not at max.
			int cost = LevelData[treeLevelIndex].upgradeCost.GetCost(Currency.Coins).Value;

			var currentLimits = TitleDataManager.GetGiggleTreeLimitData(treeLevelIndex);
			// Reading the limits for treeLevelIndex + 1 relies on the not-max check above.
			var nextLevelLimits = TitleDataManager.GetGiggleTreeLimitData(treeLevelIndex + 1);

			SetLimitCard(limitCardPlot, currentLimits.limitPlot, nextLevelLimits.limitPlot);
			SetLimitCard(limitCardBuild, currentLimits.limitBuildings, nextLevelLimits.limitBuildings);

			// The cost text turns red when the player cannot afford the upgrade.
			Color color = GameMaster.PlacementManagerLandscape.GiggleTreeCanAffordUpgrade() ? Color.white : Color.red;
			txtCost.color = color;
			txtCost.text = cost.ToString();
		}

		// At max, the cost and limit texts keep whatever they last showed, and every object in
		// disableOnMax is hidden while maxRoot is shown.
		maxRoot.SetActive(isMax);

		for (int i = 0; i < disableOnMax.Length; i++)
		{
			disableOnMax[i].SetActive(!isMax);
		}
	}

	private void SetLimitCard(GiggleTreeLimitCard _limitCard, int _valueCurrent, int _valueNew)
	{
		// A card is hidden when the upgrade does not change that limit. For example, 10 to 10
		// hides it, while 10 to 12 shows "10" and "12". The texts are only written when the card
		// is shown.
		_limitCard.limitCard.SetActive(_valueCurrent != _valueNew);

		if (_valueCurrent != _valueNew)
		{
			_limitCard.limitNow.text = _valueCurrent.ToString();
			_limitCard.limitNew.text = _valueNew.ToString();
		}
	}

	public void UpgradePressed()
	{
		OutdoorMaster.instance.giggleTree.TryUpgrade();
	}
}
