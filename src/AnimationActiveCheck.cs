/*
 * Each frame, activates target while visibilityTransform's local y is zero or below, otherwise
 * onTarget; inverse swaps them.
 */
using UnityEngine;

public class AnimationActiveCheck : MonoBehaviour {
	public Transform visibilityTransform;
	public GameObject target,onTarget;
	public bool inverse;
	void Update(){
		bool b =
		(visibilityTransform.localPosition.y>0)?false:true;
		if(inverse){
			b=!b;
		}
		target.SetActive(b);
		onTarget.SetActive(!b);


	}
}
