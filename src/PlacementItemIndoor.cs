/*
 * Base for placeable indoor items. While dragged, an item follows raycast hits and is clamped to
 * the room's floor height. After a successful drop it falls under acceleration until it reaches
 * the floor or lands on an item that accepts stacking, then bounces along a curve. Items carried
 * on top are kept with world offsets and moved recursively whenever their holder moves. Subclasses
 * change the target layers, stacking and landing reactions. StartWorld must run before any
 * positioning, since it sets parentManager.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class PlacementItemIndoor : PlacementItem {
    protected override LayerMask TargetLayerMask
    {
        // A mask of the single floor layer, made by shifting 1 by the layer's enum value.
        get { return 1 << (int)Layers.Interior_Location_Floor; }
    }

    /// <summary>
    /// None is idle. Dropping advances the fall each update. Bouncing plays the landing curve.
    /// </summary>
    public enum DropState
    {
        None,
        Dropping,
        Bouncing
    }

    //======================== PUBLIC ========================//
    [Header("Indoor Specific")]
    [SerializeField] protected float inWorldRotationOffset;

    [Header("Interaction")]
    [SerializeField] protected InteractionType interactionType;
    [SerializeField] protected Renderer aoRenderer;

    //ao renderer
    public Renderer AORenderer
    {
        get { return aoRenderer; }
    }

    /// <summary>
    /// UpdateDropping only lands an item on another item that returns true here.
    /// </summary>
    public virtual bool CanStackOtherItems
    {
        get { return false; }
    }

    public override InteractionType Interaction
    {
        get { return interactionType; }
    }

    //======================== PRIVATE ========================//    
    private Vector3 velocity;    

    protected PlacementManagerIndoor parentManager;
    protected Vector3 localPosFromParent;
    protected Vector3 lastParentPos;
    private RaycastHit rayCastHit;
    private Vector3 bounceStartPos;
    private float bounceStartTime;
    private float dropStateTimer;
    private DropState dropState;

    /// <summary>
    /// The item this one rests on. It is set on landing by UpdateDropping and cleared once the item
    /// is picked up again.
    /// </summary>
    protected PlacementItemIndoor ParentStackItem { get; private set; }

    /// <summary>
    /// Read from the "d" entry of the data in Init and applied in StartWorld.
    /// </summary>
    private Vector3 startPos;

    private List<StackedItemInfo> stackedItems = new List<StackedItemInfo>();

    /// <summary>
    /// Runs only while no AO renderer is assigned. It searches this object and all its children,
    /// inactive ones included, for the first name containing "_AO_MSH". The search stops there even
    /// if that object has no Renderer.
    /// </summary>
    public override void OnValidate()
    {
        base.OnValidate();

        // auto connect AO Renderer
        if (aoRenderer == null)
        {
            Transform[] children = GetComponentsInChildren<Transform>(true);
            Transform aoTransform = null;

            for (int i = 0; i < children.Length; i++)
            {
                if (children[i].name.Contains("_AO_MSH"))
                {
                    aoTransform = children[i];

                    Renderer renderer = aoTransform.GetComponent<Renderer>();
                    if (renderer != null)
                    {
                        aoRenderer = renderer;
                    }

                    break;
                }
            }
        }
    }

    public override void Init(Dictionary<string, string> _data, bool _fromLoad = false)
    {
        base.Init(_data, _fromLoad);

        // The data must hold a "d" entry, or the dictionary indexer throws.
        startPos = HatchiConvert.StringToVector3(_data["d"]);

        // Only run these on initial placeing 
        if (!_fromLoad)
        {
            // Achievements count only on a fresh placement, not when loading a saved room. Common
            // items also add CharmingDesigner and Rare items add Fancy. Other rarities only count
            // toward InteriorDecorator.
            GameMaster.AchievementManager.ProgressAchievement(AchievementTypes.InteriorDecorator, 1);

            if (InvItem.ItemInfo.Rarity == RarityTypes.Common)
                GameMaster.AchievementManager.ProgressAchievement(AchievementTypes.CharmingDesigner, 1);
            else if (InvItem.ItemInfo.Rarity == RarityTypes.Rare)
                GameMaster.AchievementManager.ProgressAchievement(AchievementTypes.Fancy, 1);
        }
    }

    public override void StartWorld()
    {
        base.StartWorld();

        // Later positioning, dropping and bouncing all read floor, ceiling and bounce settings
        // through this reference.
        this.parentManager = GameMaster.PlacementManagerIndoor;

        this.myTrans.position = startPos;

        // Only the yaw of the art root is set. Any X and Z rotation it had is cleared to zero.
        ArtRoot.transform.localEulerAngles = new Vector3(0.0f, inWorldRotationOffset, 0.0f);

        SetTargetLayerMask();
    }

    public override void UpdateState(float _dTime)
    {
        base.UpdateState(_dTime);

        // SetDropState resets this timer whenever the drop state changes.
        dropStateTimer += _dTime;

        switch (dropState)
        {
            case DropState.None:
                break;

            case DropState.Dropping:
                UpdateDropping(_dTime);
                break;

            case DropState.Bouncing:
                UpdateBouncing(_dTime);
                break;
        }
    }

    private void SetDropState(DropState _state)
    {
        dropState = _state;
        dropStateTimer = 0.0f;
    }

    #region Placement Item

    protected override void SetPosition(RaycastHit _hitData)
    {
        Vector3 newPos = _hitData.point;
        // For example, with floorHeight 0 a hit at y -0.2 places the item at y 0.
        if (newPos.y < this.parentManager.floorHeight)
        {
            newPos.y = this.parentManager.floorHeight;
        }
        this.myTrans.position = newPos;
    }

    protected override void SetStatePlacing(States _fromState)
    {
        base.SetStatePlacing(_fromState);

        // Once picked up, the item is unlinked from its holder so the holder stops moving it.
        if (ParentStackItem != null)
        {
            ParentStackItem.RemoveStackedItem(this);
            ParentStackItem = null;
        }
    }

    protected override void OnDropped(DropResult _result)
    {
        base.OnDropped(_result);

        if (_result == DropResult.Success)
        {
            GameMaster.PlacementManager.MarkItemChanged(this, PlacementModification.Moved);

            // Items that skip the pop animation are lifted 0.05 units and start falling from rest.
            if (PlayPopAnimOnRelease == false)
            {
                this.velocity = MeldaRia.Consts.Vec3Zero;
                this.myTrans.position += new Vector3(0.0f, 0.05f, 0.0f);
                SetDropState(DropState.Dropping);
            }
        }
        else
        {
            // A failed drop sends the item back to the inventory.
            PutBackInInventory();
        }
    }

    protected override void SetVisibilityType(VisibilityTypes _visType, bool _force = false)
    {
        base.SetVisibilityType(_visType, _force);

        //when trying to put item back in inventory (i.e. tap inventory button) => remove all children who are placed on top
        if (_visType == VisibilityTypes.ButtonIcon && stackedItems.Count > 0)
        {
            // The loop runs backwards because RemoveStackedItem deletes from the same list. Each
            // child is dropped first, so it can fall on its own, and then unlinked.
            for (int i = stackedItems.Count - 1; i >= 0; i--)
            {
                //make sure this child placement item is dropped
                stackedItems[i].childItem.OnDropped(DropResult.Success);

                //then remove the stacked item from the parent list
                RemoveStackedItem(stackedItems[i].childItem);
            }
        }
    }

    #endregion

    #region Individual Update State    

    protected override void UpdatePlacing()
    {
        // Carried items follow this one while it is dragged.
        base.UpdatePlacing();

        //update the stacked items
        UpdateStackedItems();
    }

    //dropping
    protected void UpdateDropping(float _dTime)
    {
        // If dropAcceleration were -10 at dt 0.02, velocity.y would be -0.2 after one frame and
        // -0.4 after two. The item would move 0.2 and then 0.4 units.
        this.velocity.y += this.parentManager.dropAcceleration * _dTime;
        Vector3 lastPos = this.myTrans.position;
        Vector3 newPos = lastPos + this.velocity;

        bool foundHit = false;

        // The floor check comes first. An item passing the floor height lands there even if a
        // stackable surface lies along the path.
        if (newPos.y < this.parentManager.floorHeight)
        {
            newPos.y = this.parentManager.floorHeight;
            foundHit = true;
        }
        else
        if (Physics.Linecast(lastPos, newPos, out rayCastHit, 1 << (int)Layers.Interior_Location_Stackable))
        {            
            //check stack able object
            PlacementItemIndoor stackTempItem = rayCastHit.collider.GetComponentInParent<PlacementItemIndoor>();
            // Only hits on the Stackable layer are considered. The item ignores itself and items
            // that refuse stacking, and then keeps falling.
            if (stackTempItem != null && stackTempItem != this && stackTempItem.CanStackOtherItems)
            {
                //place item and update stacked item list
                newPos = rayCastHit.point;

                foundHit = true;

                //save info
                ParentStackItem = stackTempItem;

                //add item as a stacked item
                stackTempItem.AddStackedItem(this, newPos);

                // Subclasses react here, after ParentStackItem is set and this item has joined the
                // holder's list.
                PostStackedItem();
            }
        }

        if (foundHit)
        {
            this.velocity = MeldaRia.Consts.Vec3Zero;
            GameMaster.PlacementManagerIndoor.PlayPlacementPFX(myTrans.position);
            this.bounceStartTime = Time.time;
            // The bounce is anchored at the landing point, and UpdateBouncing offsets upward from
            // it.
            this.bounceStartPos = newPos;
            SetDropState(DropState.Bouncing);
        }

        this.myTrans.position = newPos;

        //update the stacked items
        if (foundHit)
        {
            // On landing, the whole stack is marked changed, so the new position is saved.
            // Mid-fall, carried items only follow.
            UpdateStackedItems(true);
        }
        else
        {
            UpdateStackedItems();
        }
    }

    //bouncing
    protected void UpdateBouncing(float _dTime)
    {
        float duration = this.parentManager.bounceTime;
        // Normalised bounce progress. With bounceTime 0.5 and 0.25 s elapsed, time is 0.5, and the
        // height is bounceCurve(0.5) times bounceHeight.
        float time = (Time.time - this.bounceStartTime) / duration;
        Vector3 newPos = this.bounceStartPos;

        if (time < 1.0f)
        {
            newPos.y += this.parentManager.bounceCurve.Evaluate(time) * parentManager.bounceHeight;
        }
        else
        {
            // Past the end of the curve, the item snaps back to the landing point and stops
            // bouncing.
            SetDropState(DropState.None);
        }

        this.myTrans.position = newPos;
    }

    #endregion

    #region Stacked Item related        

    /// <summary>
    /// posOffset is a world-space translation from the holder's position. The holder's rotation
    /// isn't applied to it.
    /// </summary>
    public class StackedItemInfo
    {
        public PlacementItemIndoor childItem;
        public Vector3 posOffset;
    }

    // the stacked items inside this placement item
    //this function can be used for 2 purposes:
    //1. be called when another child is drop on this placementitemindoor object = parent
    //2. be called when wish to link the child placement item(s) together with the parent object at init
    public bool AddStackedItem(PlacementItemIndoor _item, Vector3 _worldPos)
    {
        // Duplicates aren't checked, and the result is always true.
        StackedItemInfo info = new StackedItemInfo();

        info.childItem = _item;
        //save offset
        info.posOffset = _worldPos - myTrans.position;

        //add to the stack list
        stackedItems.Add(info);

        return true;
    }

    protected void UpdateStackedItems(bool _modified = false)
    {
        //to save
        if (_modified)
        {
            // Every descendant is marked too, because the flag is passed down the recursion.
            GameMaster.PlacementManager.MarkItemChanged(this, PlacementModification.Moved);
        }

        //recursively update children
        Vector3 parentPos = myTrans.position;

        for (int i = 0; i < stackedItems.Count; ++i)
        {
            StackedItemInfo info = stackedItems[i];
            // Each carried item is placed at its holder's position plus its saved offset, then
            // places its own carried items in turn.
            info.childItem.myTrans.position = parentPos + info.posOffset;
            info.childItem.UpdateStackedItems(_modified);
        }
    }

    /// <summary>
    /// Called after this item has landed on a stacking item.
    /// </summary>
    protected virtual void PostStackedItem() { }

    public bool RemoveStackedItem(PlacementItemIndoor _item)
    {
        // Removes only the first matching entry. A missing item is logged as an error and returns
        // false.
        for (int i = 0; i < stackedItems.Count; i++)
        {
            if (stackedItems[i].childItem == _item)
            {
                stackedItems.RemoveAt(i);
                return true;
            }
        }

        Debug.LogError("Error: Could not find '" + _item.gameObject.name + "' in stacked item list for this item '" + gameObject.name + "'!");
        return false;
    }

    #endregion
}
