using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows one item or character as a 3D model under this object, e.g. in the store, the profile or
/// the accessory room.
/// </summary>
public class UI_3DPreview : MonoBehaviour
{
    private GameObject previewArt = null;

    /// <summary>
    /// The model shown, or null.
    /// </summary>
    public Transform PreviewItemTrans
    {
        get { return previewArt ? previewArt.transform : null; }
    }

    /// <summary>
    /// Replaces the model; null only clears it.
    /// </summary>
    public void SetItemPreview(ItemData _item)
    {
        if (previewArt)
        {
            Destroy(previewArt);
            previewArt = null;
        }

        if (_item != null)
        {
            previewArt = PlacementItem.SpawnPreviewItem(_item, transform);
            previewArt.SetActive(true);
        }
    }

    /// <summary>
    /// Dresses the character shown in the given catalog items, one per clothing type.
    /// </summary>
    public void SetClothing(Dictionary<ClothingTypes, string> _clothing)
    {
        if (!previewArt || _clothing == null)
        {
            return;
        }

        CharacterAccessories accessories = previewArt.GetComponent<CharacterAccessories>();
        if (!accessories)
        {
            return;
        }
        accessories.SetArt(previewArt.GetComponent<CharacterArt>());

        foreach (KeyValuePair<ClothingTypes, string> kvp in _clothing)
        {
            accessories.SpawnAccessory(kvp.Key, GameMaster.InventoryManager.GetItemDefaults(kvp.Value));
        }
    }
}
