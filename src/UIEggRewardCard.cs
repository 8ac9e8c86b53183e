/*
 * Shows one reward card. Init copies an icon, item text and amount text from a RewardCardInfo onto
 * the card, and Reveal fires the animator's Reveal trigger, turns on the reveal particles and
 * plays an optional sound.
 */
using System;
using TMPro;
using UnityEngine;

public class UIEggRewardCard : MonoBehaviour
{
	[Serializable]
	public class RewardCardInfo
	{
		public Sprite iconSprite;
		public string item;
		public string amount;
		public Transform destLocator;
	}

	[Header("Hierachy")]
	[SerializeField] private Animator anim = null;
	[SerializeField] private SpriteRenderer icon = null;
	[SerializeField] private TextMeshProUGUI itemLabel = null;
	[SerializeField] private TextMeshProUGUI amountLabel = null;
	[SerializeField] private GameObject revealPFX = null;

	[Header("Audio")]
	[SerializeField] private string revealAudio = null;

	private void Awake()
	{
		// The particles start hidden so that only Reveal shows them.
		if (revealPFX != null)
		{
			revealPFX.SetActive(false);
		}
	}

	public void Init(RewardCardInfo _info)
	{
		icon.sprite = _info.iconSprite;
		itemLabel.text = _info.item;
		amountLabel.text = _info.amount;
	}

	public void Reveal()
	{
		anim.SetTrigger("Reveal");
		if (revealPFX != null)
		{
			revealPFX.SetActive(true);
		}
		// A null or empty name plays no sound.
		if (!string.IsNullOrEmpty(revealAudio))
		{
			AudioController.Play(revealAudio);
		}
	}
}
