/*
 * Exposes inspector references to the room's wall and item-plane colliders, wall and floor
 * renderers, and a hatchimal preview.
 */
using UnityEngine;

public class InteriorRoomArt : MonoBehaviour
{
    [Header("Colliders")]
    public BoxCollider colliderWall;
    public BoxCollider colliderItemPlane;

    [Header("Meshs")]
    public MeshRenderer meshWall;
    public MeshRenderer meshFloor;

    public UI_3DPreview hatchimalPreview;
}
