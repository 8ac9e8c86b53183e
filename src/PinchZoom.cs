/*
 * Drives a camera rig from touch input: one finger pans, and two fingers pan by their midpoint,
 * pinch to zoom and twist to rotate, with momentum that decays after release. Each frame, Update
 * either advances an active snap toward a requested position or zoom, or passes the touch count to
 * the two-finger handler and then to the one-finger state machine. Those two handlers share the
 * oldTouchPositions buffer and hand control to each other when a finger is added or lifted. Every
 * position change is clamped by LimitPos to limits set through SetCameraLimits or
 * LerpCameraLimits. Zoom goes through the CurrentZoom property, which is the camera size for an
 * orthographic camera and otherwise a local offset plus a tilt. A static counter, raised by
 * PinchZoomLock while it is enabled, stops new gestures from starting.
 */
using UnityEngine;
using MeldaRia;

[RequireComponent(typeof(ShakeEffect))]
public class PinchZoom : MonoBehaviour
{
    /// <summary>
    /// Chooses which local axis carries vertical pans and vertical limits: Z for XZ and Y for XY,
    /// with X always the horizontal axis.
    /// </summary>
    enum PanPlanes
    {
        LocalXZRelative,
        LocalXYRelative
    }

    /// <summary>
    /// Per-gesture state: Down while fingers are tracked, RecentlyUp while momentum from a released
    /// gesture decays, None when idle.
    /// </summary>
    enum TouchStates
    {
        None,
        Down,
        RecentlyUp,
    }

    /// <summary>
    /// World-space pan bounds read by LimitPos; top and bottom bound whichever axis panPlane
    /// selects.
    /// </summary>
    [System.Serializable]
    public class CameraLimits
    {
        public float left = -100f;
        public float right = 100f;
        public float top = 100f;
        public float bottom = -100f;
    }

    [Header("Hierarchy")]
    [SerializeField] Camera childCamera = default;
    [SerializeField] Vector2 panSpeed = new Vector2(2f, 1f);
    /// <summary>
    /// Multiplier applied to pan momentum every frame after release; 0.85 leaves about 9% of the
    /// speed after 15 frames.
    /// </summary>
    [SerializeField] float panDecelRate = 0.85f;

    [Header("Hierarchy - Perspective only")]
    [SerializeField] Transform zoomTransform;

    [Header("Panning")]
    [SerializeField] PanPlanes panPlane = PanPlanes.LocalXZRelative;
    [SerializeField] CameraLimits defaultPanningLimits = default;

    [Header("Panning - Perspective only")]
    [SerializeField] AnimationCurve zoomPanDecrease = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, .25f));

    [Header("Zooming")]
    [SerializeField] float defaultZoom = 20f;
    [SerializeField] float minZoom = 12f;
    [SerializeField] float maxZoom = 30f;
    [SerializeField] float zoomDecelRate = .85f;
    [SerializeField] float touchZoomSpeed = 10f;
    /// <summary>
    /// Maps normalised zoom to a blend between maxZoomPivotTilt and minZoomPivotTilt for the pitch
    /// of rotateTransform.
    /// </summary>
    [SerializeField] AnimationCurve zoomPivotTiltCurve = default;
    [SerializeField] float minZoomPivotTilt;
    [SerializeField] float maxZoomPivotTilt;

    [Header("Rotation")]
    [SerializeField] float startingRot;
    [SerializeField] Transform rotateTransform = default;
    [SerializeField] float rotationSensitivity = 1f;
    /// <summary>
    /// Bounds on the accumulated yaw in orbitEuler.y, enforced in Rotate.
    /// </summary>
    [SerializeField] float rotateMinAngle = -60f;
    [SerializeField] float rotateMaxAngle = -20f;

    [Header("Snapping to Locations")]
    [SerializeField] float snapToPanSpeed = 10f;
    [SerializeField] float snapToZoomSpeed = 1f;
    /// <summary>
    /// A snap ends once the squared viewport offset of the target from screen centre falls below
    /// this value.
    /// </summary>
    [SerializeField] float snapToThreshold = 0.001f;

    /// <summary>
    /// Effective pan bounds; Awake overwrites these from defaultPanningLimits.
    /// </summary>
    internal float panLimitsLeft = float.MinValue;
    internal float panLimitsRight = float.MaxValue;
    internal float panLimitsTop = float.MinValue;
    internal float panLimitsBottom = float.MaxValue;

    public Camera ChildCamera => childCamera;
    /// <summary>
    /// Yaw change since the current two-finger gesture began; set to zero when the fingers lift.
    /// </summary>
    public float CurrentDeltaRotation { get; private set; }
    public float CurrentDeltaZoom { get; private set; }
    public Vector3 Position { get; private set; }

    public float MinZoom => minZoom;
    public float MaxZoom => maxZoom;

    /// <summary>
    /// Previous-frame screen positions; null means there is no baseline yet, so the next sample
    /// only sets one instead of producing a jump.
    /// </summary>
    Vector2?[] oldTouchPositions = new Vector2?[2];
    Vector2?[] newTouchPositions = new Vector2?[2];
    Vector3 zoomTransOffset = Consts.Vec3Zero;
    /// <summary>
    /// Ring buffers of per-frame pan deltas and zoom changes, averaged into release momentum.
    /// </summary>
    Vector3[] panVels = new Vector3[10];
    float[] zoomVels = new float[10];
    int panVelsSaved = 0;
    Vector3 avePanVel;
    int zoomVelsSaved = 0;
    float aveZoomVel = 0f;
    Vector3 rotateAroundPoint;
    /// <summary>
    /// Count of active blockers, shared by all instances; while it is nonzero, no new pan or pinch
    /// starts and a held pan or pinch is released into momentum.
    /// </summary>
    static int inputBlockers;
    ShakeEffect cameraShake;

    Transform myTrans;
    TouchStates touchStateOneFinger = TouchStates.None, touchStateTwoFingers = TouchStates.None;

    bool orthographic;
    int cameraWidth, cameraHeight;
    Vector2 oldTouchVector, newTouchVector;
    float oldTouchDistance;
    Vector2 oldTouchMidPos;

    /// <summary>
    /// Inverse of screen DPI, turning pixel distances into inches so gestures cover the same
    /// physical distance on any screen density.
    /// </summary>
    float screenDpiMult;

    /// <summary>
    /// A non-null snapToZoom or snapToDestination marks a snap in progress, which takes over Update
    /// until both are cleared.
    /// </summary>
    float? snapToZoom = null;
    float zoomBeforeSnapping;
    float zoomRange;
    Vector3? snapToDestination;

    float touchStartRotation;
    float touchStartZoom;

    Vector3 orbitEuler;
    Vector3 tiltEuler;

    /// <summary>
    /// Scales pan input by camera pixel size into world units; Pan shows a worked value.
    /// </summary>
    const float panSpeedMult = 0.0001f;

    /// <summary>
    /// Backing value for perspective zoom; an orthographic camera's size is used as its zoom
    /// instead.
    /// </summary>
    float currentZoom;

    public static void BlockInput()
    {
        ++inputBlockers;
    }

    /// <summary>
    /// Never drops below zero, so an extra unblock cannot drive the count negative and cancel out a
    /// later block.
    /// </summary>
    public static void UnblockInput()
    {
        if (inputBlockers > 0)
        {
            --inputBlockers;
        }
    }

    public bool IsSnapping()
    {
        return
            snapToDestination != null ||
            snapToZoom != null;
    }

    public bool IsMoving()
    {
        return touchStateOneFinger != TouchStates.None || touchStateTwoFingers != TouchStates.None;
    }

    /// <summary>
    /// Registers this rig globally and initialises its state; without a GameMaster instance it
    /// returns before any of this is done.
    /// </summary>
    void Awake()
    {
        if(GameMaster.instance == null)
        {
            Debug.LogError("GameMaster instance is still null on PinchZoom startup, this should not happen on device");
            return;
        }

        GameMaster.PinchZoom = this;
        GameMaster.ActiveCamera = childCamera;
        // The counter is static, so it is reset here rather than carrying over blocks from an
        // earlier rig.
        inputBlockers = 0;
        zoomRange = maxZoom - minZoom;

        //Cache values
        myTrans = transform;
        Position = myTrans.position;

        orthographic = childCamera.orthographic;

        SetCameraLimits(defaultPanningLimits); //Need it for the remembering the default states

        Reset();

        cameraShake = GetComponent<ShakeEffect>();

        orbitEuler = new Vector3(0f, startingRot, 0f);

        tiltEuler = Consts.Vec3Zero;

        // Assigned through the property so that the perspective offset and tilt are applied at
        // startup.
        CurrentZoom = defaultZoom;
    }

    void Start()
    {
        screenDpiMult = 1f / Screen.dpi;

        cameraWidth = childCamera.pixelWidth;
        cameraHeight = childCamera.pixelHeight;
    }

    public void Reset()
    {
        ResetPanMomentum();
        ResetZoomMomentum();
    }

    /// <summary>
    /// Disabling stops Update entirely; pan state is cleared so that momentum does not resume after
    /// re-enabling.
    /// </summary>
    public void SetEnabled(bool _enable)
    {
        enabled = _enable;
        ResetPanMomentum();
    }

    void Update()
    {
        // While snapping, touch input is ignored.
        if (IsSnapping())
        {
            UpdateSnapping();
        }
        else
        {
            int touchCount = MeldaRia.Input.GetTouchCount();

            // When minZoom equals maxZoom there is nothing to zoom, and the whole pinch handler,
            // including two-finger panning and rotation, is skipped.
            if (zoomRange != 0f)
            {
                UpdateTouchZooming(touchCount);
            }

            // Runs after the zoom handler, so a finger left behind after a pinch (which that
            // handler sets to Down) is panned in the same frame.
            UpdateOneFingerPanning(touchCount);
        }
    }

    void OnApplicationFocus(bool _focus)
    {
        // Clears momentum and touch tracking when focus returns, so touches held across the focus
        // change do not continue a gesture.
        if (_focus)
        {
            Reset();
        }
    }

    void OnDestroy()
    {
        // Clears the global reference only if it still points at this rig, so a newer rig that has
        // already registered is kept.
        if (GameMaster.instance != null && GameMaster.PinchZoom == this) {
            GameMaster.PinchZoom = null;
        }
    }

    /// <summary>
    /// Passing null for either argument leaves that part unsnapped; the target position is clamped
    /// first so a snap never aims outside the limits, and the current zoom is stored for
    /// RestorePreSnapZoom.
    /// </summary>
    public void StartSnappingTo(Vector3? _pos, float? _zoom = null)
    {
        snapToDestination = _pos;
        if (snapToDestination != null)
        {
            snapToDestination = LimitPos(snapToDestination.Value);
        }

        snapToZoom = _zoom;
        zoomBeforeSnapping = CurrentZoom;
    }

    public void SetPositionImmediately(Vector3 _pos)
    {
        Position = LimitPos(_pos);
        myTrans.position = Position;
    }


    /// <summary>
    /// Snaps back to the zoom stored by the last StartSnappingTo, optionally moving to a position
    /// at the same time.
    /// </summary>
    public void RestorePreSnapZoom(Vector3? _snapToPos = null)
    {
        StartSnappingTo(_snapToPos, zoomBeforeSnapping);
        zoomBeforeSnapping = 0f;
    }

    void UpdateSnapping()
    {
        if (snapToDestination != null)
        {
            // Viewport coordinates put the screen centre at (0.5, 0.5), so after subtracting that,
            // diff is the target's offset from centre; for example, a target at viewport (0.7,
            // 0.5) gives diff.x = 0.2, which with snapToPanSpeed 10 moves the rig 2 local units
            // along x this frame.
            Vector3 diff = childCamera.WorldToViewportPoint(snapToDestination.Value);
            diff.x -= 0.5f;

            // Viewport z holds depth, so it is replaced with the vertical offset on the plane's
            // axis or zeroed.
            if (panPlane == PanPlanes.LocalXZRelative)
            {
                //Convert Z pos to Y for inputting into camera vertical Pan function
                diff.z = diff.y - 0.5f;
                diff.y = 0f;
            }
            else
            {
                diff.y -= 0.5f;
                diff.z = 0f;
            }

            // The step shrinks as the target nears the centre, so the approach slows down instead
            // of moving at a constant speed.
            Vector3 newPos = Position + myTrans.TransformVector(diff * snapToPanSpeed);

            //End the snap if past snapping position threshold
            if (diff.sqrMagnitude < snapToThreshold)
            {
                newPos = snapToDestination.Value;
                snapToDestination = null;

                ResetPanMomentum();
            }

            Position = LimitPos(newPos);
            myTrans.position = Position;
        }

        if (snapToZoom != null)
        {
            // Zoom moves a fixed snapToZoomSpeed per frame, not scaled by frame time, and lands
            // exactly on the target once it passes it; for example, from 20 toward 22.5 at speed 1
            // it goes 21, then 22, then 23, which passes the target and is set to 22.5.
            float currZoom = CurrentZoom;

            if (snapToZoom.HasValue && currZoom < snapToZoom.GetValueOrDefault())
            {
                currZoom += snapToZoomSpeed;
                
                if (snapToZoom.HasValue && currZoom > snapToZoom.GetValueOrDefault())
                {
                    currZoom = snapToZoom.Value;
                    snapToZoom = null;
                }
            }
            else
            {
                currZoom -= snapToZoomSpeed;
              
                if (snapToZoom.HasValue && currZoom < snapToZoom.GetValueOrDefault())
                {
                    currZoom = snapToZoom.Value;
                    snapToZoom = null;
                }
            }

            CurrentZoom = currZoom;
        }
    }

    /// <summary>
    /// Replaces the limits without re-clamping the current position; the next pan, momentum or snap
    /// step applies them.
    /// </summary>
    public void SetCameraLimits(CameraLimits _limits, bool overrideOnly = true)
    {
            panLimitsLeft = _limits.left;
            panLimitsRight = _limits.right;
            panLimitsTop = _limits.top;
            panLimitsBottom = _limits.bottom;
    }

    /// <summary>
    /// Blends two limit sets by _t, which Mathf.Lerp clamps to 0..1, then re-clamps the current
    /// position at once, so the rig is pushed inward if the bounds shrink.
    /// </summary>
    public void LerpCameraLimits(CameraLimits _limitsOne, CameraLimits _limitsTwo, float _t)
    {
        panLimitsLeft = Mathf.Lerp(_limitsOne.left, _limitsTwo.left, _t);
        panLimitsRight = Mathf.Lerp(_limitsOne.right, _limitsTwo.right, _t);
        panLimitsTop = Mathf.Lerp(_limitsOne.top, _limitsTwo.top, _t);
        panLimitsBottom = Mathf.Lerp(_limitsOne.bottom, _limitsTwo.bottom, _t);

        Position = LimitPos(Position);
        myTrans.position = Position;
    }

    /// <summary>
    /// An orthographic camera stores zoom as its size; a perspective rig stores it in currentZoom
    /// and applies it as the zoom transform's local z plus a pivot tilt.
    /// </summary>
    float CurrentZoom
    {
        get
        {
            if(orthographic)
                return childCamera.orthographicSize;

            return currentZoom;
        }
        set
        {
            if (orthographic)
            {
                childCamera.orthographicSize = value;
            }
            else
            {
                currentZoom = value;

                if (zoomTransform != null)
                {
                    zoomTransOffset.z = currentZoom;
                    zoomTransform.localPosition = zoomTransOffset;
                }

                if (zoomRange != 0f)
                {
                    // Normalised zoom: with minZoom 12 and maxZoom 30, a zoom of 21 gives t = 0.5.
                    float t = (currentZoom - minZoom) / zoomRange;

                    // A curve output of 0 gives maxZoomPivotTilt and 1 gives minZoomPivotTilt.
                    tiltEuler.x = Mathf.Lerp(maxZoomPivotTilt, minZoomPivotTilt, zoomPivotTiltCurve.Evaluate(t));

                    rotateTransform.localEulerAngles = tiltEuler;
                }
            }
        }
    }

    /// <summary>
    /// Clamps x between left and right, and the plane's vertical axis between bottom and top; if a
    /// pair is inverted, the later check (right, or bottom) wins.
    /// </summary>
    Vector3 LimitPos(Vector3 pos)
    {
        //Limit position
        if (pos.x < panLimitsLeft)
        {
            pos.x = panLimitsLeft;
        }
        if (pos.x > panLimitsRight)
        {
            pos.x = panLimitsRight;
        }
        switch (panPlane)
        {
            case PanPlanes.LocalXYRelative:
                if (pos.y > panLimitsTop)
                {
                    pos.y = panLimitsTop;
                }
                if (pos.y < panLimitsBottom)
                {
                    pos.y = panLimitsBottom;
                }
                break;

            case PanPlanes.LocalXZRelative:
                if (pos.z > panLimitsTop)
                {
                    pos.z = panLimitsTop;
                }
                if (pos.z < panLimitsBottom)
                {
                    pos.z = panLimitsBottom;
                }
                break;
        }

        return pos;
    }

    /// <summary>
    /// One-finger state machine: None starts a pan on touch-down when unblocked and allowed by
    /// GameMaster; Down pans by the pointer delta each frame until release or a block; RecentlyUp
    /// runs momentum until it dies out or a new allowed touch takes over.
    /// </summary>
    void UpdateOneFingerPanning(int _touchCount)
    {
        switch (touchStateOneFinger)
        {
            case TouchStates.None:
                {
                    if (inputBlockers == 0 && MeldaRia.Input.JustTouchedDown())
                    {
                        if (GameMaster.instance.CanPinchZoomStartPanning())
                        {
                            ResetPanMomentum();
                            touchStateOneFinger = TouchStates.Down;
                        }
                    }
                }
                break;

            case TouchStates.Down:
                {
                    if (MeldaRia.Input.JustTouchedUp() || inputBlockers != 0)
                    {
                        if (touchStateOneFinger == TouchStates.Down)
                        {
                            StartPanMomentum();
                        }
                    }
                    else
                    {
                        // Panning pauses while a second finger is down, leaving that case to the
                        // pinch handler.
                        if (_touchCount == 1)
                        {
                            // The pointer is read from the mouse position; on the first frame it
                            // only records a baseline.
                            Vector2 inputMousePos = (Vector2)UnityEngine.Input.mousePosition;
                            if (oldTouchPositions[0] == null)
                            {
                                oldTouchPositions[0] = inputMousePos;
                            }

                            // Old minus new: dragging right gives a negative x delta, which moves
                            // the rig along its negative local x.
                            Vector2 touchDelta = oldTouchPositions[0] - inputMousePos ?? Vector2.zero;
                            Pan(touchDelta);

                            oldTouchPositions[0] = inputMousePos;
                        }
                    }
                }
                break;

            case TouchStates.RecentlyUp:
                {
                    // A new touch during momentum restarts panning only if GameMaster allows it;
                    // otherwise the glide continues.
                    if(MeldaRia.Input.JustTouchedDown())
                    {
                        if (GameMaster.instance.CanPinchZoomStartPanning())
                        {
                            ResetPanMomentum();
                            touchStateOneFinger = TouchStates.Down;
                        }
                        else
                        {
                            UpdatePanMomentum();
                        }
                    } else
                    {
                        UpdatePanMomentum();
                    }
                }
                break;
            default: throw new UnityException("Unhandled One Finger state " + touchStateOneFinger);
        }
    }

    /// <summary>
    /// Converts a pixel delta to inches and clamps each axis to ±1 inch per call, then scales by
    /// zoom, panSpeed, camera pixel size and panSpeedMult; for example, 160 px on a 160 dpi screen
    /// gives 1, and with panSpeed.x 2, a 1080 px wide camera and a zoom factor of 1, the move is 1
    /// × 2 × 1080 × 0.0001 = 0.216 local units.
    /// </summary>
    void Pan(Vector2 _inputDelta)
    {
        _inputDelta.x = Mathf.Clamp(_inputDelta.x * screenDpiMult, -1f, 1f);
        _inputDelta.y = Mathf.Clamp(_inputDelta.y * screenDpiMult, -1f, 1f);

        float zoomSpeedMod;
        // Zoom scaling is skipped for orthographic cameras and for a near-zero zoom range, where
        // the curve input would divide by almost nothing.
        if (orthographic || (maxZoom - minZoom < 0.01f))
        {
            zoomSpeedMod = 1f;
        }
        else
        {
            zoomSpeedMod = zoomPanDecrease.Evaluate((CurrentZoom - minZoom) / zoomRange);
        }

        _inputDelta.x *= zoomSpeedMod * panSpeed.x * cameraWidth * panSpeedMult;
        _inputDelta.y *= zoomSpeedMod * panSpeed.y * cameraHeight * panSpeedMult;

        Vector3 worldPanDelta = panPlane == PanPlanes.LocalXZRelative ? new Vector3(_inputDelta.x, 0f, _inputDelta.y) : new Vector3(_inputDelta.x, _inputDelta.y, 0f);

        // Once the FTUE is complete, a single large pan step (squared length above 0.5) deselects
        // the current placement item.
        if (GameMaster.FTUEManager.IsFTUECompleted)
        {
            if (worldPanDelta.sqrMagnitude > 0.5f)
            {
                GameMaster.PlacementManager.DeselectItem();
            }
        }

        Vector3 oldPos = Position;

        Vector3 newPos = Position + myTrans.TransformVector(worldPanDelta);

        Vector3 finalPos = newPos;

        Position = LimitPos(finalPos);
        myTrans.position = Position;

        // Records the movement actually applied after clamping, so momentum does not keep pushing
        // against a limit.
        UpdatePanHistory(Position - oldPos);
    }

    /// <summary>
    /// Two fingers while unblocked run the pinch gesture; any other count ends it into momentum and
    /// hands a remaining single finger to one-finger panning.
    /// </summary>
    void UpdateTouchZooming(int _touchCount)
    {
        if (_touchCount == 2 && inputBlockers == 0)
        {
            newTouchPositions[0] = UnityEngine.Input.GetTouch(0).position;
            newTouchPositions[1] = UnityEngine.Input.GetTouch(1).position;

            // First two-finger frame: clears pan history and zoom momentum, stores the baselines
            // and applies no movement yet.
            if (touchStateTwoFingers != TouchStates.Down)
            {
                ResetPanHistory();
                ResetZoomMomentum();
                touchStartRotation = orbitEuler.y;
                touchStartZoom = CurrentZoom;
                touchStateTwoFingers = TouchStates.Down;

                oldTouchPositions[0] = newTouchPositions[0];
                oldTouchPositions[1] = newTouchPositions[1];

                oldTouchVector = oldTouchPositions[0] - oldTouchPositions[1] ?? Vector2.zero;

                // Distances are in inches times touchZoomSpeed, so zoom changes in proportion to
                // finger spread.
                oldTouchDistance = oldTouchVector.magnitude * touchZoomSpeed * screenDpiMult;
                oldTouchMidPos = ((oldTouchPositions[0] + oldTouchPositions[1]) ?? Vector2.zero) * 0.5f;
            }
            else
            {
                if (oldTouchPositions[0] != null && newTouchPositions[0] != null)
                {
                    oldTouchVector = (oldTouchPositions[0] - oldTouchPositions[1]) ?? Vector2.zero;
                    newTouchVector = (newTouchPositions[0] - newTouchPositions[1]) ?? Vector2.zero;
                }
                float newTouchDistance = newTouchVector.magnitude * touchZoomSpeed * screenDpiMult;

                CurrentDeltaRotation = orbitEuler.y - touchStartRotation;
                // This is the zoom change made on the previous frame, since touchStartZoom is
                // re-taken right after and this frame's zoom is applied later.
                CurrentDeltaZoom = CurrentZoom - touchStartZoom;

                touchStartZoom = CurrentZoom;

                if (oldTouchPositions[0] == null || oldTouchPositions[1] == null)
                {
                    return;
                }

                Vector2 newTouchMidPos = ((newTouchPositions[0] + newTouchPositions[1]) ?? Vector2.zero) * 0.5f;
                // Moving the midpoint pans in the same way as a one-finger drag.
                Vector2 touchDelta = oldTouchMidPos - newTouchMidPos;

                Pan(touchDelta);
                oldTouchMidPos = newTouchMidPos;

                float oldCurrZoom = CurrentZoom;
                if (orthographic)
                {
                    // Ratio of old to new spread, so spreading the fingers shrinks the
                    // orthographic size; for example, size 20 with the spread going from 5 to 4
                    // gives 20 × 1.25 = 25, which is then clamped to the zoom range.
                    float zoomSpeedMult = oldTouchDistance / newTouchDistance;
                    if(oldCurrZoom == 0f)
                    {
                        oldCurrZoom = 0.1f; //Min zoom of editor is probably not 0...
                    }
                    CurrentZoom = Mathf.Clamp(oldCurrZoom * zoomSpeedMult, minZoom, maxZoom);
                }
                else
                {
                    // Perspective zoom adds the change in spread, so spreading the fingers raises
                    // the zoom value and the zoom transform's local z.
                    float distanceDelta = newTouchDistance - oldTouchDistance;
                    CurrentZoom = Mathf.Clamp(CurrentZoom + distanceDelta, minZoom, maxZoom);
                }
                // The zoom change applied after clamping feeds release momentum.
                UpdateZoomHistory(CurrentZoom - oldCurrZoom);
                UpdateRotation();

                oldTouchPositions[0] = newTouchPositions[0];
                oldTouchPositions[1] = newTouchPositions[1];
                oldTouchVector.x = newTouchVector.x;
                oldTouchVector.y = newTouchVector.y;
                oldTouchDistance = newTouchDistance;
            }

        }
        else
        {
            if (touchStateTwoFingers == TouchStates.Down)
            {
                StartZoomMomentum();

                CurrentDeltaRotation = 0f;
                CurrentDeltaZoom = 0f;

                // One finger left: pan momentum is cleared and one-finger panning starts from a
                // fresh baseline, so there is no jump from the lifted finger.
                if (_touchCount == 1)
                {
                    ResetPanMomentum();
                    touchStateOneFinger = TouchStates.Down;
                }
            }
            else if (touchStateTwoFingers == TouchStates.RecentlyUp)
            {
                UpdateZoomMomentum();
            }
        }
    }

    /// <summary>
    /// Rotates by the change in the angle between the two fingers, shifting the old angle by 360 so
    /// the difference stays within ±180; for example, old 170° and new -170° make the old angle
    /// -190° and give a +20° turn instead of -340°.
    /// </summary>
    void UpdateRotation()
    {
        float angle = Mathf.Atan2(newTouchVector.y, newTouchVector.x) * Mathf.Rad2Deg;
        float oldAngle = Mathf.Atan2(oldTouchVector.y, oldTouchVector.x) * Mathf.Rad2Deg;

        
        if (oldAngle > angle + 180f)
        {
            oldAngle-= 360f;
        }
        else if (oldAngle < angle - 180f)
        {
            oldAngle+= 360f;
        }

        float rotAngle = angle - oldAngle;
        Rotate(rotAngle * rotationSensitivity);
    }

    void Rotate(float _angle)
    {
        // Each frame turns by at most 2 degrees, and the total yaw is then held between
        // rotateMinAngle and rotateMaxAngle.
        _angle = Mathf.Clamp(_angle, -2f, 2f);
        float newAngle = orbitEuler.y + _angle; //Moved to live in this script as doing it via euler angles themselves was somehow mapping them between 0 and 360
        newAngle = Mathf.Clamp(newAngle, rotateMinAngle, rotateMaxAngle);
        orbitEuler.y = newAngle;
        
        CurrentDeltaRotation = newAngle - touchStartRotation;
        myTrans.localEulerAngles = orbitEuler;

    }



    /// <summary>
    /// Writes into the next ring slot, wrapping the index back to 0 after the last of the 10 slots.
    /// </summary>
    void UpdatePanHistory(Vector3 _velocity)
    {
        panVels[panVelsSaved] = _velocity;
        ++panVelsSaved;
        if(panVelsSaved == panVels.Length)
        {
            panVelsSaved -= panVels.Length;
        }
    }

    /// <summary>
    /// An override velocity is taken as local and converted to world space; otherwise the mean of
    /// slots 0 to panVelsSaved minus one is used, or zero if none were recorded. Either way,
    /// one-finger state becomes RecentlyUp so that UpdatePanMomentum runs.
    /// </summary>
    public void StartPanMomentum(Vector3? _velOverride = null)
    {
        if (_velOverride.HasValue)
        {
            avePanVel = myTrans.TransformVector(_velOverride.Value);
        }
        else
        {
            avePanVel = Consts.Vec3Zero;
            int numberToConsider = Mathf.Min(panVels.Length, panVelsSaved);
            for (int i = 0; i < numberToConsider; ++i)
            {
                avePanVel += panVels[i];
            }
            if (numberToConsider != 0)
            {
                avePanVel /= numberToConsider;
            }
        }

        touchStateOneFinger = TouchStates.RecentlyUp;
    }

    public void UpdatePanMomentum()
    {
        // Speed decays by panDecelRate each frame; at 0.85, a speed of 1 falls below the 0.1
        // cut-off (0.01 squared) after 15 frames.
        avePanVel *= panDecelRate;
        Position = LimitPos(Position + avePanVel);
        myTrans.position = Position;

        if (avePanVel.sqrMagnitude < 0.01f)
        {
            ResetPanMomentum();
            touchStateOneFinger = TouchStates.None;
        }
    }

    /// <summary>
    /// Clears touch baselines and pan history and returns one-finger state to None; it is also used
    /// to stop momentum.
    /// </summary>
    public void ResetPanMomentum()
    {
        oldTouchPositions[0] = null;
        oldTouchPositions[1] = null;
        ResetPanHistory();
        touchStateOneFinger = TouchStates.None;
    }

    void ResetPanHistory()
    {
        panVelsSaved = 0;
        avePanVel = Consts.Vec3Zero;
        for (int i = 0; i < panVels.Length; ++i)
        {
            panVels[i] = Consts.Vec3Zero;
        }
    }

    void UpdateZoomHistory(float _zoomVel)
    {
        zoomVels[zoomVelsSaved] = _zoomVel;
        ++zoomVelsSaved;
        if(zoomVelsSaved == zoomVels.Length)
        {
            zoomVelsSaved -= zoomVels.Length;
        }
    }

    /// <summary>
    /// Averages the recorded zoom changes in the same way as StartPanMomentum, using zero when
    /// nothing was recorded, and moves two-finger state to RecentlyUp.
    /// </summary>
    void StartZoomMomentum()
    {
        aveZoomVel = 0f;
        var numberToConsider = Mathf.Min(zoomVels.Length, zoomVelsSaved);
        for(int i = 0; i < numberToConsider; ++i)
        {
            aveZoomVel += zoomVels[i];
        }
        if(numberToConsider != 0)
        {
            aveZoomVel /= numberToConsider;
        }

        touchStateTwoFingers = TouchStates.RecentlyUp;
    }

    void UpdateZoomMomentum()
    {
        aveZoomVel *= zoomDecelRate;
        // The decaying zoom velocity is added each frame and clamped, and momentum stops once its
        // magnitude falls below 0.001.
        CurrentZoom = Mathf.Clamp(CurrentZoom + aveZoomVel, minZoom, maxZoom);

        if(Mathf.Abs(aveZoomVel) < 0.001f)
        {
            ResetZoomMomentum();
            touchStateTwoFingers = TouchStates.None;
        }
    }

    /// <summary>
    /// Also clears the touch baselines shared with panning, and returns two-finger state to None.
    /// </summary>
    void ResetZoomMomentum()
    {
        zoomVelsSaved = 0;
        aveZoomVel = 0f;
        oldTouchPositions[0] = null;
        oldTouchPositions[1] = null;
        for (int i = 0; i < zoomVels.Length; ++i)
        {
            zoomVels[i] = 1f; //"1" represents basic linear zoom motion
        }

        touchStateTwoFingers = TouchStates.None;
    }

    /// <summary>
    /// Does nothing if the rig has no ShakeEffect.
    /// </summary>
    public void ShakeCamera(ShakeData _shake, float _strength = 1)
    {
        if (!cameraShake)
        {
            return;
        }

        cameraShake.ShakeCamera(_shake, _strength);
    }
}

/// <summary>
/// Blocks rig input for as long as this component is enabled; each enable adds one blocker and each
/// disable removes one.
/// </summary>
public class PinchZoomLock : MonoBehaviour
{
    void OnEnable()
    {
        PinchZoom.BlockInput();
    }

    void OnDisable()
    {
        PinchZoom.UnblockInput();
    }
}
