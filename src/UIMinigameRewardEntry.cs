/*
 * One reward marker on a minigame score track: an icon, the score that earns it and the reward
 * amount, anchored at a fraction of its parent's width. Init fills the labels, caches the
 * RectTransform, positions the marker and applies the starting state instantly; it must run before
 * SetPosition, which needs that cached transform. SetState switches the Next and Claimed
 * hierarchies and drives the animator for Idle, Next or Claimed.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIMinigameRewardEntry : MonoBehaviour
{
	public enum RewardEntryState
	{
		Idle,
		Next,
		Claimed
	}

	public Animator anim;

	[SerializeField]
	private Image iconImage;

	[SerializeField]
	private TextMeshProUGUI tmpScoreValue;

	[SerializeField]
	private TextMeshProUGUI tmpRewardAmount;

	[SerializeField]
	private Image imgAmountIcon;

	[SerializeField]
	private GameObject nextHierarchy;

	[SerializeField]
	private GameObject claimedHierarchy;

	private RectTransform root;

	private RewardEntryState state;

	public void Init(float _startNormalisedXPos, int _scoreValue, RewardRequest _reward, RewardEntryState _rewardState)
	{
		iconImage.sprite = DataLoader.GlobalResources.GetRewardSprite(_reward.icon);
		tmpScoreValue.text = _scoreValue.ToString();
		// Only the first non-zero kind is shown, in the order coins, gems, XP, item count: coins
		// 0, gems 5, XP 100 shows 5 gems. With none, the amount icon and text keep whatever they
		// held before.
		if (_reward.coins != 0)
		{
			imgAmountIcon.sprite = CurrencyManager.GetCurrencySprite(Currency.Coins);
			tmpRewardAmount.text = _reward.coins.ToString();
		}
		else if (_reward.gems != 0)
		{
			imgAmountIcon.sprite = CurrencyManager.GetCurrencySprite(Currency.Gems);
			tmpRewardAmount.text = _reward.gems.ToString();
		}
		else if (_reward.xp != 0)
		{
			imgAmountIcon.sprite = DataLoader.GlobalResources.GetRewardSprite(RewardIcons.XPSmall);
			tmpRewardAmount.text = _reward.xp.ToString();
		}
		else if (_reward.items.Count != 0)
		{
			imgAmountIcon.sprite = DataLoader.GlobalResources.GetRewardSprite(RewardIcons.Chest);
			tmpRewardAmount.text = _reward.items.Count.ToString();
		}
		root = GetComponent<RectTransform>();
		SetPosition(_startNormalisedXPos);
		state = _rewardState;
		SetState(state, true);
	}

	public void SetState(RewardEntryState _rewardState, bool _instant = false)
	{
		// Idle shows neither hierarchy.
		nextHierarchy.SetActive(_rewardState == RewardEntryState.Next);
		claimedHierarchy.SetActive(_rewardState == RewardEntryState.Claimed);
		state = _rewardState;
		switch (state)
		{
		case RewardEntryState.Idle:
			anim.Play("OnIdle_Upcoming", 0, 0f);
			break;
		case RewardEntryState.Next:
			// For Next, the instant path fires the ToNext trigger and the other path jumps to
			// OnIdle_Next; for Claimed, instant jumps to OnIdle and otherwise Claimed plays.
			if (_instant)
			{
				anim.SetTrigger("ToNext");
			}
			else
			{
				anim.Play("OnIdle_Next", 0, 0f);
			}
			break;
		case RewardEntryState.Claimed:
			if (_instant)
			{
				anim.Play("OnIdle", 0, 0f);
			}
			else
			{
				anim.Play("Claimed", 0, 0f);
			}
			break;
		}
	}

	public void SetPosition(float _normalisedXPos)
	{
		// Equal min and max anchors pin the entry at that fraction of the parent's width, halfway
		// up; 0.25 puts it a quarter across once the offset is zeroed.
		root.anchorMin = new Vector2(_normalisedXPos, 0.5f);
		root.anchorMax = new Vector2(_normalisedXPos, 0.5f);
		root.anchoredPosition = Vector2.zero;
	}
}
