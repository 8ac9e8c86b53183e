/*
 * Opens the core-loop popup with the configured ID through the UI master's overlay. This happens
 * each time the object is enabled if showOnEnable is set, or whenever Show is called. Once the
 * overlay reports the popup dismissed, onDismiss is raised.
 */
using UnityEngine;
using UnityEngine.Events;

public class UI_CoreLoopNotifier : MonoBehaviour
{
	//---------------------------------------------------------------------------------------------
	// Inspector Variables - - - - -
	//---------------------------------------------------------------------------------------------
	[ Header( "Custom Events" ) ]
	[ SerializeField ] UnityEvent onDismiss = null;

	[ Header( "Automatic / Manual?" ) ]
	[ SerializeField ] bool showOnEnable = true;

	[ Header( "Popup data" ) ]
	[ SerializeField ] string coreLoopID = "CoreLoop_Loop";

	//---------------------------------------------------------------------------------------------
	// Functions - Unity Interface
	//---------------------------------------------------------------------------------------------
	void OnEnable()
	{
		// OnEnable runs on every activation, so re-enabling the object shows the popup again.
		if( showOnEnable ) {
			Show();
		}
	}

	//---------------------------------------------------------------------------------------------
	// Functions - Functionality
	//---------------------------------------------------------------------------------------------
	public void Show()
	{
		// OnCoreLoopDismissed is handed over as the dismissal callback, which is how onDismiss
		// gets raised.
		UIMaster.CoreLoopOverlay.Show( coreLoopID, OnCoreLoopDismissed );
	}

	//---------------------------------------------------------------------------------------------
	void OnCoreLoopDismissed()
	{
		// Skips the invoke when no event object is set.
		if( onDismiss == null ) {
			return;
		}
		onDismiss.Invoke();
	}
}
