/*
 * Each LateUpdate sets the object's forward opposite the camera's, which is looked up at Start.
 */
using UnityEngine;

public class Billboarder : MonoBehaviour {

	Transform trans;
	Transform cameraTrans;

	void Awake(){
		trans = transform;
	}
	// Use this for initialization
	void Start () {
		cameraTrans = GameMaster.PinchZoom.ChildCamera.transform;
	}

	void LateUpdate(){
		trans.forward = -cameraTrans.forward;
	}
}
