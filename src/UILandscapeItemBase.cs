/*
 * Common base for UI markers that follow a world object on screen. Init copies the target
 * transform, world offset and touch actions from a UILandscapeInitData and then calls UpdateItem.
 * UpdateItem projects the target through the pinch-zoom child camera into canvas-centred
 * coordinates and moves the marker there. Touch handlers invoke the stored actions only when they
 * are set. An integer state with its previous value lets subclasses react only to real changes.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class UILandscapeItemBase : MonoBehaviour
{
    //Delegates
    //Callbacks
    public delegate void OnTouchCallback();

    [Header("Common")]
    [SerializeField] protected Image myImage = null;
    /// <summary>
    /// Stays null until Init runs, and UpdateItem returns early while it is null.
    /// </summary>
    private Transform myTrans = null;

    protected System.Action OnTouchedDown;
    protected System.Action OnTouchedUp;

    protected Transform targetItemTransform;
    private Vector3 selectedTouchPos;

    public virtual void TouchedDown()
    {
        if (OnTouchedDown == null)
        {
            return;
        }
        else
        {
            OnTouchedDown();
        }
    }

    public abstract void ImportSprites(params Sprite[] _importingSprites);

    public virtual void TouchedUp()
    {
        if (OnTouchedUp == null)
        {
            return;
        }
        else
        {
            OnTouchedUp();
        }
    }
    /// <summary>
    /// Holds the last position computed by GetDesiredPosition, which is returned again when the
    /// target is behind the camera.
    /// </summary>
    private Vector3 locatorUIPos = MeldaRia.Consts.Vec3Zero;
    private Vector3 offsetUI = MeldaRia.Consts.Vec3Zero;

    /// <summary>
    /// Starts at -1 and, after the first change through UpdateStateUI, holds whatever MyState was
    /// before that change.
    /// </summary>
    protected int prevState = -1;
    public int MyState { get; protected set; }

    /// <summary>
    /// Transform and callbacks are stored before UpdateItem, because UpdateItem needs myTrans and
    /// targetItemTransform to place the marker on the first frame.
    /// </summary>
    public virtual void Init(UILandscapeInitData _targetInitData)
    {
        myTrans = transform;

        targetItemTransform = _targetInitData.targetTrans;
        offsetUI = _targetInitData.offsetVec3;

        OnTouchedDown = _targetInitData.OnTouchedDown;
        OnTouchedUp = _targetInitData.OnTouchedUp;

        UpdateItem();
    }

    public class UILandscapeInitData
    {
        public Transform targetTrans;
        public Vector3 offsetVec3;

        public System.Action OnTouchedDown;
        public System.Action OnTouchedUp;
    }

    public virtual void UpdateItem()
    {
        if (!myTrans || !targetItemTransform)
        {
            return;
        }

        RectTransform canvasRT = UIMaster.CanvasRectTransform;
        locatorUIPos = GetDesiredPosition(canvasRT, targetItemTransform.position);

        myTrans.localPosition = locatorUIPos;
    }

    /// <summary>
    /// Gets the desired UI position based on the world target
    /// </summary>
    /// <param name="_worldPos">the world position.</param>
    /// <returns></returns>
    public virtual Vector3 GetDesiredPosition(RectTransform _canvasRect, Vector3 _worldPos)
    {
        // A negative camera-space z puts the target behind the camera, so the previous position is
        // kept rather than projecting a point behind the view.
        if (GameMaster.PinchZoom.ChildCamera.transform.InverseTransformPoint(_worldPos).z < 0)
        {
            return locatorUIPos;
        }

        // The offset is added in world space before projecting, so it moves the anchor point and
        // not the pixel result. The behind-camera test above uses the position without this
        // offset.
        Vector3 viewportPos = GameMaster.PinchZoom.ChildCamera.WorldToViewportPoint(_worldPos + offsetUI);

        Vector3 vec3 = Vector3.zero;
        // Viewport 0..1 becomes a range centred on the canvas. With a canvas 1080 wide, viewport x
        // 0.75 gives 810 - 540 = 270, and 0.5 gives 0.
        vec3.x = (viewportPos.x * _canvasRect.sizeDelta.x) - (_canvasRect.sizeDelta.x * 0.5f);
        vec3.y = (viewportPos.y * _canvasRect.sizeDelta.y) - (_canvasRect.sizeDelta.y * 0.5f);
        vec3.z = 0.0f;

        return vec3;
    }
    /// <summary>
    /// Changes the state of the UI.
    /// </summary>
    /// <param name="_state">The state.</param>
    /// <param name="_force">if set to <c>true</c> [force].</param>
    /// <returns>True if we changed state, false if not</returns>
    public virtual bool UpdateStateUI(int _state, bool _force = false)
    {
        // With the same state and no force, nothing changes and false is returned. Otherwise the
        // old MyState moves into prevState before the new value is stored.
        if (_force || _state != MyState)
        {
            //If we forced it, but it hasn't been set yet, we just set the previous state to nothing, meaning it'll update.
            prevState = MyState;
            MyState = _state;
            return true;
        }

        return false;
    }
}
