/*
 * Holds reward data carriers, a static reward queue and short key constants. RewardCollection
 * groups RewardResult lists under a RewardReason cast to int. RewardManager keeps one queue of
 * RewardRequest items per reason in static state shared by all callers, and hands requests to
 * UIMaster.RewardScreen. Showing takes from the front of a reason's list, so rewards appear in the
 * order they were queued.
 */
using System;
using System.Collections.Generic;
[Serializable]
public class RewardAnimData
{
	public RewardAnimTypes animType;
	public UnityEngine.Vector3 flyoutStartPos;

	public RewardAnimData() {
	}

	public RewardAnimData(RewardAnimTypes _animType) {
		animType = _animType;
	}

	/// <summary>
	/// Giving a start position also forces the Flyouts animation type, which is the only way
	/// flyoutStartPos gets set here.
	/// </summary>
	public RewardAnimData(UnityEngine.Vector3 _flyoutStartPos) {
		animType = RewardAnimTypes.Flyouts;
		flyoutStartPos = _flyoutStartPos;
	}
}

[Serializable]
public class RewardCollection
{
	public bool displayedOnly = false;
	/// <summary>
	/// The dictionary is not created here, so it must be assigned before any member is called.
	/// Otherwise every method throws on the null dictionary.
	/// </summary>
	public Dictionary<int, List<RewardResult>> rewards;

	public RewardResult GetReward(RewardReason _reason, int _index = 0) {
		if (rewards.ContainsKey((int)_reason)) {
			// Returns null only when the reason is absent. An _index outside the reason's list
			// throws ArgumentOutOfRangeException.
			return rewards[(int)_reason][_index];
		}
		return null;
	}

	public List<RewardResult> GetRewards(RewardReason _reason) {
		if (rewards.ContainsKey((int)_reason)) {
			return rewards[(int)_reason];
		}
		// The live list is returned when the reason exists. Otherwise a new empty list is returned
		// that is not stored, so adding to it does not change the collection.
		return new List<RewardResult>();
	}

	public void AddReward(RewardReason _reason, RewardResult _reward) {
		if (!rewards.ContainsKey((int)_reason)) {
			rewards[(int)_reason] = new List<RewardResult>();
		}
		rewards[(int)_reason].Add(_reward);
	}

	public void RemoveReward(RewardReason _reason, int _index) {
		if (rewards.ContainsKey((int)_reason)) {
			// RemoveAt shifts later entries down by one, so removing index 0 twice removes the
			// first two rewards.
			rewards[(int)_reason].RemoveAt(_index);
		}
	}

	public void AddItemsToAccount(UnityEngine.Vector3? _flyoutPos = null) {
		foreach (KeyValuePair<int, List<RewardResult>> kvp in rewards) {
			for (int i = 0; i < kvp.Value.Count; ++i) {
				// Every result receives the same flyout position, including null.
				kvp.Value[i].AddItemsToAccount(_flyoutPos);
			}
		}
	}

	public override string ToString() {
		string s = string.Empty;
		foreach (KeyValuePair<int, List<RewardResult>> kvp in rewards) {
			// Each reason prints as its integer key followed by one block per result. For example,
			// key 2 with 10 coins starts "2: \nCoins: 10\n".
			s += kvp.Key.ToString() + ": \n";
			var r = kvp.Value;
			for (int i = 0; i < r.Count; ++i) {
				var res = r[i];
				string d = "Coins: " + res.coins + "\nGems: " + res.gems + "\nXP: " + res.xp + "\n";
				if (res.items != null) {
					d += "\nITEMS:";
					for (int j = 0; j < res.items.Count; ++j) {
						d += "\n" + res.items[j].DisplayName;
					}
				}
				s += d;
				s += "\r\n";
			}
		}
		return s;
	}
}

public static class RewardManager
{
	/// <summary>
	/// This queue is static, so queued requests stay until shown, whatever object queued them.
	/// </summary>
	private static Dictionary<RewardReason, List<RewardRequest>> rewardQueue = new Dictionary<RewardReason, List<RewardRequest>>();

	public static void QueueReward(RewardReason _reason, RewardRequest _reward, bool _showImmediately = true) {
		if (!rewardQueue.ContainsKey(_reason)) {
			rewardQueue.Add(_reason, new List<RewardRequest>());
		}
		rewardQueue[_reason].Add(_reward);
		// A request shown immediately is also left in the queue, so ShowNextReward or
		// ShowAllRewards will hand it to the reward screen again.
		if (_showImmediately) {
			ShowReward(_reward);
		}
	}

	private static void QueueReward(RewardReason _reason, List<RewardRequest> _rewards, bool _showImmediately = true) {
		for (int i = 0; i < _rewards.Count; ++i) {
			QueueReward(_reason, _rewards[i], _showImmediately);
		}
	}

	public static void QueueReward(RewardCollection _rewardCollection, bool _showImmediately = true) {
		foreach (KeyValuePair<int, List<RewardResult>> kvp in _rewardCollection.rewards) {
			for (int i = 0; i < kvp.Value.Count; ++i) {
				// Each RewardResult is explicitly cast to RewardRequest, so that cast must hold
				// for every element. The int key is cast back to RewardReason.
				QueueReward((RewardReason)kvp.Key, (RewardRequest)kvp.Value[i], _showImmediately);
			}
		}
	}

	/// <summary>
	/// The same chest type and callback are passed to every reward shown in this pass.
	/// </summary>
	public static void ShowAllRewards(RewardReason _reason, ChestTypes _chest = ChestTypes.None, System.Action _shownAction = null) {
		// A reason that was never queued does nothing. Each pass removes one item, so the loop ends.
		while (rewardQueue.ContainsKey(_reason) && rewardQueue[_reason] != null && rewardQueue[_reason].Count > 0) {
			ShowNextReward(_reason, _chest, _shownAction);
		}
	}

	public static void ShowReward(RewardRequest _reward, ChestTypes _chest = ChestTypes.None, System.Action _shownAction = null) {
		UIMaster.RewardScreen.QueueReward(_reward, _chest, _shownAction);
	}

	public static void ShowNextReward(RewardReason _reason, ChestTypes _chest = ChestTypes.None, System.Action _shownAction = null) {
		if (rewardQueue.ContainsKey(_reason) && rewardQueue[_reason] != null && rewardQueue[_reason].Count > 0) {
			// The front request is shown before it is removed, so a throw inside ShowReward leaves
			// it queued.
			ShowReward(rewardQueue[_reason][0], _chest, _shownAction);
			rewardQueue[_reason].RemoveAt(0);
		}
	}
}

public class ConstStrings
{
	public const string KEY_WorldInstanceID = "a";
	public const string KEY_ItemInstanceID = "b";
	public const string KEY_LandscapeID = "c";
	public const string KEY_Position = "d";
	public const string KEY_HouseState = "e";
	public const string KEY_SaveData = "f";

	public class PlayerPrefs
	{
		public const string Highscore = "Highscore_";
	}
}
