/*
 * Samples input once per touch-down. It finds the first UI element under the pointer, and in the
 * world it either collects a Flyout3D or records the selectable object hit. Results stay in fields
 * until the next touch-down and are read through static properties that go through
 * GameMaster.InputManager. The camera and raycaster are looked up every frame until both exist.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class InputManager : MonoBehaviour
{
    private Camera worldCamera;
    private Ray myRay;
    private GameObject hitObject;
    private GameObject hitUI;
    private GraphicRaycaster graphicRaycaster;

    /// <summary>
    /// The default mask combines layer 11 with the Landscape_Selectable layer.
    /// </summary>
    [Header("Raycasting")]
    [SerializeField] private LayerMask layerMaskItem = (1 << 11) | (1 << (int)Layers.Landscape_Selectable);
    [SerializeField] private float raycastDistance = 100;
    [SerializeField] private float raycastHoldOffset = 1;

    public static float RaycastDistance { get { return GameMaster.InputManager.raycastDistance; } }
    public static GameObject HitObject { get { return GameMaster.InputManager.hitObject; } }
    public static GameObject HitUI { get { return GameMaster.InputManager.hitUI; } }

    void Update()
    {
        UpdateCamera();
        Raycast();
    }

    void UpdateCamera()
    {
        // Once both references are found the lookup stops. Until PinchZoom exists, it retries
        // every frame.
        if (worldCamera && graphicRaycaster)
        {
            return;
        }

        if (GameMaster.PinchZoom == null)
        {
            return;
        }

        worldCamera = GameMaster.PinchZoom.ChildCamera;
        graphicRaycaster = UIMaster.CanvasRectTransform.GetComponent<GraphicRaycaster>();
    }

    void Raycast()
    {
        if (MeldaRia.Input.JustTouchedDown())
        {
            #region UI TOUCH
            if (graphicRaycaster)
            {
                Vector3 mousePosition = Input.mousePosition;
                PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
                pointerEventData.position = Input.mousePosition;
                List<RaycastResult> results = new List<RaycastResult>();
                graphicRaycaster.Raycast(pointerEventData, results);
                // Reset before the test so a touch on empty screen clears the previous UI hit.
                // Only the first result is kept.
                hitUI = null;
                if (results.Count > 0)
                {
                    hitUI = results[0].gameObject;
                }
            }
            #endregion

            if (worldCamera)
            {
                #region WORLD OBJECT TOUCH
                Vector3 worldPosition;
                MeldaRia.Input.GetTouchPosition(out worldPosition);

                myRay = worldCamera.ScreenPointToRay(worldPosition);

                RaycastHit hit;

                // Layer 16 is tested first. A hit there collects that flyout and leaves hitObject
                // as it was.
                bool flyoutHit = Physics.Raycast(myRay, out hit, raycastDistance, (1 << 16));

                if (flyoutHit)
                {
                    Flyout3D flyout = hit.collider.GetComponent<Flyout3D>();
                    flyout.Collect();
                }
                else
                {
                    bool building = Physics.Raycast(myRay, out hit, raycastDistance, layerMaskItem);

                    if (building)
                    {
                        hitObject = hit.collider.gameObject;
                    }
                    else
                    {
                        hitObject = null;
                    }
                }
                #endregion
            }
        }
    }

    public static bool IsTouchingUI()
    {
        return HitUI != null;
    }

    public Ray GetRayFromCamera(Vector3 _screenPos)
    {
        // Shifts the point up by raycastHoldOffset pixels before casting, so with the default of 1
        // a touch at y 200 casts from y 201. It needs worldCamera, which UpdateCamera sets.
        _screenPos.y += raycastHoldOffset;
        return worldCamera.ScreenPointToRay(_screenPos);
    }
}
