/*
 * Forwards animation events by index to a listener callback and to a matching inspector-configured
 * UnityEvent.
 */
using UnityEngine;
using UnityEngine.Events;

public class AnimationEventRelay : MonoBehaviour
{
	[SerializeField]
	private UnityEvent[] eventRelays;

	public System.Action<int> onTriggered;
	
	public void RelayEvent(int _index)
	{
		// onTriggered fires for every index, even ones with no configured relay.
		if (onTriggered != null)
        {
			onTriggered(_index);
		}

		if(_index < eventRelays.Length)
        {
			eventRelays[_index].Invoke();
		}
        else
        {
			Debug.LogWarning("Event Relay index [" + _index + "] out of range!", this);
		}
	}
}
