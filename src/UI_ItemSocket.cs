/*
 * Shows a clothing socket's default icon as the base sprite, with an optional override sprite for
 * previewing an item.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_ItemSocket : MonoBehaviour
{
	[SerializeField] private Image previewImage;

	public void SetSocketType(ClothingTypes _type)
	{
		previewImage.sprite = DataLoader.GlobalResources.GetDefaultSocketIcon(_type);
	}

	public void SetPreviewImage(Sprite _newImage)
	{
		// Setting overrideSprite leaves the default sprite in place, and passing null shows the
		// default again.
		previewImage.overrideSprite = _newImage;
	}
}
