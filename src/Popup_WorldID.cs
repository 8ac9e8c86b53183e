/*
 * Popup that shows a world ID: WorldIDPopupInfo carries the ID and an optional yes action, and
 * Show runs base setup before writing the ID into the label.
 */
using System;
using UnityEngine;

public class Popup_WorldID : Popup {
	public UILocLabelBase worldIDLabel;


	[System.Serializable]
	public class WorldIDPopupInfo : Popup.PopupInfo {
		public string worldID;
		public WorldIDPopupInfo(string _worldID, Action<PopupReturnData> _yesAction = null) : base(_yesAction){
			popupId = Popup.PopupIDs.WorldID;
			worldID = _worldID;
		}
	}
	
	public override void Show(PopupInfo _popupInfo){
		base.Show(_popupInfo);
		WorldIDPopupInfo info = _popupInfo as WorldIDPopupInfo;
		worldIDLabel.SetTextDirectly (info.worldID);
	}
}
