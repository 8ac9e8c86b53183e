/*
 * The collection menu on top of the filterable-menu base. Whenever the base passes a filtered item
 * list to OnRefresh, every shown UI_CollectionItem goes back to a pool. One row per item is then
 * taken from the pool or created from the prefab, and initialised with that item. Awake gives the
 * pool collectionRoot as its attach transform. activeItems tracks the rows on screen so the next
 * refresh can recycle them.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class UI_Collection : UI_FilterableMenu
{
	//---------------------------------------------------------------------------------------------
	// Inspector Variables - - - - -
	//---------------------------------------------------------------------------------------------
	[ ColouredHeader("~~~~Collections~~~~", 255, 100, 100) ]
	[ SerializeField ]	 private Transform					collectionRoot			= null;

	[ SerializeField ]	 private UI_CollectionItem			collectionItemPrefab	= null;
	
	//---------------------------------------------------------------------------------------------
	// Functions - Unity Interface
	//---------------------------------------------------------------------------------------------
	protected override void Awake() 
	{
		base.Awake();

		// Set in Awake, before any refresh pulls rows from the pool.
		collectionItemsPool.SetAttachTransform( collectionRoot );
	}
	
	//------------------------------------------------------------------------------------------------
	// Functions - Display Items
	//------------------------------------------------------------------------------------------------
	UI_CollectionItem AddItem( ItemData _item ) 
	{
		// only placement items for now...
		var newItem = collectionItemsPool.RetrieveOrCreate( collectionItemPrefab );
		newItem.Init( _item );
		activeItems.Add( newItem );

		return newItem;
	}
	
	//------------------------------------------------------------------------------------------------
	void DeleteItems() 
	{
		// Takes from the front until empty, so every shown row is recycled before new ones are
		// added.
		while( activeItems.Count > 0 ) {
			// remove invalid...
			collectionItemsPool.Recycle( activeItems[0] );
			activeItems.RemoveAt( 0 );
		}
	}	

	public override void OnRefresh( List<ItemData> _items, bool _fullRefresh )
	{
		base.OnRefresh( _items, _fullRefresh );

		DeleteItems();

		// One row per item in list order; an empty list leaves the menu with no rows.
		foreach( var item in _items ) {
			AddItem( item );
		}
	}

	//------------------------------------------------------------------------------------------------
	// Member Variables - - - - -
	//------------------------------------------------------------------------------------------------
	List<UI_CollectionItem>				activeItems			= new List<UI_CollectionItem>();
	/// <summary>
	/// The pool outlives each refresh, so rows are reused instead of created again.
	/// </summary>
	ObjectPool<UI_CollectionItem>		collectionItemsPool	= new ObjectPool<UI_CollectionItem>();
}
