/*
 * A ScriptableObject asset, made from the editor's create menu, that holds an
 * inspector-reorderable list of popup widgets. Each widget has an id, a popup layout and panels
 * that pair a sprite with a localisation ID. GetWidget finds a widget by id with a linear scan.
 */
using System;

using UnityEngine;
using Malee;

[ CreateAssetMenu( fileName = "CoreLoopWidget", menuName = "VelteNor/CoreLoopData", order = 1) ]
public class CoreLoopDatabase : ScriptableObject
{
	//-----------------------------------------------------------------------------------
	// Sub classes - - - - -
	//-----------------------------------------------------------------------------------
    [Serializable] public class PanelInfo {
		public Sprite		sprite = null;
		public LocIDs		locID = LocIDs.None;
	}

	public enum PopupTypes {
		/// <summary>
		/// Unity stores enum fields as integers in assets, so inserting a member before an existing
		/// one shifts what saved widgets point at.
		/// </summary>
		ThreePanelLoop = 0,
		ThreePanelStory,
		FourPanelStory
	}

	[Serializable] public class Widget {
		public string		id = null;
		public PopupTypes	popupType = PopupTypes.ThreePanelLoop;
		public PanelInfo[]	panels;
	}
	[Serializable] public class WidgetList : ReorderableArray<Widget> {}

	//-----------------------------------------------------------------------------------
	// Inspector Variables - - - - -
	//-----------------------------------------------------------------------------------
	[ Reorderable ]
	public WidgetList widgets = null;

	//-----------------------------------------------------------------------------------
	// Functions - Public - - - - -
	//-----------------------------------------------------------------------------------
	public Widget GetWidget( string _id ) {
		for( int i = 0; i < widgets.Count; ++i ) {
			// The string comparison is exact and case-sensitive, and with duplicate ids the
			// earliest entry wins.
			if( widgets[ i ].id == _id ) {
				return widgets[ i ];
			}
		}
		// An unknown id throws instead of returning null, so callers never get a missing widget
		// back silently.
		throw new UnityException( "Could not find Widget with ID '" + _id + "' in list inside CoreLoopDatabase" );
	}
}
