/*
 * Public methods that switch this component's GameObject on or off, callable by name.
 */
using UnityEngine;

public class AnimatorCallbacks : MonoBehaviour {
	public AnimatorCallbacks() {
	}
	public void TurnOnNow(){
		this.gameObject.SetActive(true);
	}
	public void TurnOffNow(){
		this.gameObject.SetActive(false);
	}
}
