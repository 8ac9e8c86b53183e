/*
 * Renders one item or character into a square RenderTexture through its own camera, exposed as
 * PortraitTexture. Init must run before the other calls: it builds the texture, makes it the
 * camera's target and hides the object. ShowPortrait moves the camera, replaces any previous art
 * and activates the object; HidePortrait destroys the art and deactivates it. The global outline
 * is turned off only while this camera renders.
 */
using UnityEngine;

public class Portrait3D : MonoBehaviour
{
	[SerializeField]
	private Camera portraitCamera;

	[SerializeField]
	private Transform artContainer;

	private Transform cameraTrans;

	private RenderTexture rt;

	private GameObject portraitArt;

	private int portraitLayer;

	[SerializeField]
	private int textureSize = 256;

	private int bitDepth = 24;

	public Texture PortraitTexture
	{
		get
		{
			return rt;
		}
		private set
		{
			PortraitTexture = value;
		}
	}

	public void Init()
	{
		portraitLayer = 18;
		cameraTrans = portraitCamera.transform;
		// textureSize by textureSize pixels with a 24-bit depth buffer; the default gives a 256 x
		// 256 portrait.
		rt = new RenderTexture(textureSize, textureSize, bitDepth, RenderTextureFormat.ARGB32);
		rt.Create();
		portraitCamera.targetTexture = rt;
		HidePortrait();
	}

	public GameObject ShowPortrait(Vector3 _cameraPos, Quaternion _cameraRot, ItemData _itemData, ItemData[] _cosmeticData = null)
	{
		cameraTrans.localPosition = _cameraPos;
		cameraTrans.localRotation = _cameraRot;
		if (_itemData != null)
		{
			if (portraitArt)
			{
				UnityEngine.Object.Destroy(portraitArt.gameObject);
			}
			// With cosmetics, a mannequin is spawned on the portrait layer wearing only the first
			// cosmetic, placed by its clothing type; _itemData then only decides whether anything
			// is shown.
			if (_cosmeticData != null && _cosmeticData.Length > 0)
			{
				portraitArt = UnityEngine.Object.Instantiate(DataLoader.CharacterDatabase.manniquinHatchimal, artContainer);
				HatchiUtils.ChangeLayersRecursively(portraitArt, portraitLayer);
				CharacterAccessories accessories = portraitArt.GetComponent<CharacterAccessories>();
				accessories.SetArt(portraitArt.GetComponent<CharacterArt>());
				accessories.SpawnAccessory(_cosmeticData[0].PlacementData.ClothingType, _cosmeticData[0]);
			}
			else
			{
				portraitArt = PlacementItem.SpawnPreviewItem(_itemData, artContainer, Layers.Portrait3D, true);
				portraitArt.SetActive(true);
			}
			base.gameObject.SetActive(true);
			return portraitArt;
		}
		// A null item still moves the camera but keeps the current art and active state.
		return null;
	}

	public void HidePortrait()
	{
		if (portraitArt != null)
		{
			Object.Destroy(portraitArt);
			portraitArt = null;
		}
		base.gameObject.SetActive(false);
	}

	private void OnPreRender()
	{
		// Zeroed before this camera draws and restored in OnPostRender, so the outline is off for
		// this render only.
		SceneHandlingManager.SetGlobalOutline(0f);
	}

	private void OnPostRender()
	{
		SceneHandlingManager.ResetGlobalOutline();
	}
}
