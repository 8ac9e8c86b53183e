/*
 * Reparents this object under targetParent on Awake, either keeping its world placement or
 * snapping to the parent's origin.
 */
using UnityEngine;

public class ChildToTransform : MonoBehaviour
{
	public bool maintainOffset;
	
	public Transform targetParent;
	
	void Awake() 
	{
		if(maintainOffset)
			transform.SetParent(targetParent, true);
		else
		{
			transform.SetParent(targetParent, false);
			transform.localPosition = Vector3.zero;
		}
	}
}
