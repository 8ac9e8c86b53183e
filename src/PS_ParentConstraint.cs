/*
 * Every frame, including in edit mode, places this object between its parent and targetParent,
 * blending position linearly and rotation spherically by weight.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PS_ParentConstraint : MonoBehaviour
{
	[Range(0,1)]
	public  float     weight;
	public  Transform targetParent;
	[HideInInspector]
	public  Transform parent;
	[HideInInspector]
	Transform         t;
    Vector3           targetPos;
    Vector3           targetRot;
    public  bool      isEnabled = true;

	void Update()
    {
		UpdateConstraint();
	}

	public void UpdateConstraint()
    {
        if(!isEnabled)
        {
            return;
        }

		if(!t)
        {
			t = transform;
		}

		// The parent is captured once, so later reparenting is ignored unless the cached parent is
		// destroyed.
		if(!parent)
        {
			parent = transform.parent;
		}
		
		if(targetParent && parent && t)
        {
            // Weight 0.3 with the parent at (0,0,0) and the target at (10,0,0) gives (3,0,0).
            targetPos = Vector3.Lerp(parent.position, targetParent.position, weight);
            targetRot = Quaternion.Slerp(parent.rotation, targetParent.rotation, weight).eulerAngles;

            t.position = targetPos;
			t.eulerAngles = targetRot;
		}
	}
}
