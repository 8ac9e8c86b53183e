/*
 * On start, moves the object along Consts.Vec3Forward if the screen is narrower than defultRatio.
 * For example, 4:3 gives a ratio of 0.75, a diff of 25 and a shift of 4 units.
 */
using UnityEngine;

public class AspectRatioCompensator : MonoBehaviour
{
	const float defultRatio = 1.7777778f;
	const float movementRatio = 0.16f;

	// Use this for initialization
	void Start () {

		float aspectRatio = AspectRatio.Fraction;

		float ratio = aspectRatio/defultRatio;

		if(ratio < 1)
		{
			float diff = (1-ratio) *100f;

			transform.position = transform.position + MeldaRia.Consts.Vec3Forward * (movementRatio * diff); 
		}
	}
}
