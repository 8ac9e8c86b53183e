/*
 * A social-screen row for one owned hatchimal: Init shows its icon and prepares favourite data
 * from its instance id, item id and default accessories, and a click passes that data to the
 * social screen. SetSelected only toggles the highlight.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_HatchimalSelectEntry : MonoBehaviour
{
	[SerializeField] private UnityEngine.UI.Image hatchimalIcon;
	[SerializeField] private GameObject selectedRoot;
	public InventoryItem Hatchimal;
	private UI_Social socialScreen;
	private FavoriteHatchimalData favoriteHatchimal;
	public void Init(UI_Social _socialScreen, InventoryItem _hatchimal)
	{
		Hatchimal = _hatchimal;
        socialScreen = _socialScreen;
		hatchimalIcon.sprite = ResourceManager.GetIconSprite(_hatchimal.ItemInfo.ItemId, -1);
		favoriteHatchimal = new FavoriteHatchimalData();
		favoriteHatchimal.hatchimalInstanceId = _hatchimal.InstanceId;
		favoriteHatchimal.hatchimalId = _hatchimal.ItemId;
		// The item must be an InventoryItem_Hatchimal, or this cast throws.
		favoriteHatchimal.clothing = ((InventoryItem_Hatchimal)_hatchimal).GetAccessoriesDefaults();
	}

	public void SetSelected(bool _selected)
	{
		selectedRoot.SetActive(_selected);
	}

	public void Clicked()
	{
		socialScreen.SetFavoriteHatchimal(favoriteHatchimal);
	}
}
