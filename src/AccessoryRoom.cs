/*
 * Holds an inspector reference to a hatchimal 3D preview for this room.
 */
using UnityEngine;

public class AccessoryRoom : MonoBehaviour
{
    public UI_3DPreview hatchimalPreview;
}
