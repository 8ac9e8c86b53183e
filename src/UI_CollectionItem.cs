/*
 * Fills one collection cell from an ItemData: the localised name, the rarity's ToString text, an
 * icon looked up by item ID, and the default owned count from the inventory manager.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_CollectionItem : MonoBehaviour
{
	//---------------------------------------------------------------------------------------------
	// Inspector Variables - - - - - 
	//---------------------------------------------------------------------------------------------
	[ SerializeField ]	private Text 				rarityText		= null;
	[ SerializeField ]	private Text 				nameText		= null;
	[ SerializeField ]	private Text 				itemCount		= null;
	[ SerializeField ]	private Image 				itemIcon		= null;
	[ SerializeField ]	private GameObject 			ownedRoot		= null;

	//------------------------------------------------------------------------------------------------
	// Functions - - - - -
	//------------------------------------------------------------------------------------------------
	public void Init( ItemData _databaseItem ) {
		nameText.text = LocManager.instance.Get( _databaseItem.DisplayName );
		rarityText.text = _databaseItem.Rarity.ToString();

		itemIcon.sprite = ResourceManager.GetIconSprite( _databaseItem.ItemId );
		
		int defaultOwnedCount = GameMaster.InventoryManager.GetDefaultOwnedCount( _databaseItem.ItemId_Hash );
		// A count of zero hides the owned marker, though the count text is still set to 0.
		ownedRoot.SetActive( defaultOwnedCount > 0 );
		itemCount.text = defaultOwnedCount.ToString();
	}
}
