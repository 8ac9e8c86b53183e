/*
 * Copies depthTextureMode onto the required Camera on each enable; later field changes apply next
 * enable.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraDepthTextureControl : MonoBehaviour
{
    public DepthTextureMode depthTextureMode;

    // カメラが有効になった際にカメラの設定
    private void OnEnable()
    {
        GetComponent<Camera>().depthTextureMode = depthTextureMode;
    }
}
