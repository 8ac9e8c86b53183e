/*
 * Places a pooled overlay cell at a local position with zero rotation and the given scale. Its
 * MeshFilter supplies geometry for mesh combining.
 */
using UnityEngine;

public class LandscapeGridBlock : MonoBehaviour
{
    public MeshFilter myMeshFilter;
    Transform myTrans;

    public void Init(Landscape _parentGrid, Vector3 _localPosition, Vector3 _localScale)
    {
        myTrans = transform;
        myTrans.localPosition = _localPosition;
        myTrans.localEulerAngles = MeldaRia.Consts.Vec3Zero;
        myTrans.localScale = _localScale;
    }
}
