/*
 * A placeable hatchimal character. It can be placed on floor or bedding layers. Its art is spawned
 * from the item's resource, and it reacts to selection, drops and the item it rests on. Landing on
 * a Sit or Sleep item starts the matching pose, voice line and, for sleep, particles. Picking the
 * character up stops them. Dropping a first hatchimal can make it the room's assigned one, and
 * sending the assigned one back to the inventory clears that.
 */
using UnityEngine;

public class PlacementItemIndoorHatchimal : PlacementItemIndoorFloor
{
    /// <summary>
    /// Either the floor or the bedding layer is accepted as a placement surface.
    /// </summary>
    protected override LayerMask TargetLayerMask { get { return 1 << (int)Layers.Interior_Location_Floor | 1 << (int)Layers.Interior_Hatchimal_Bedding; } }

    [Header("Indoor Character - Hierarcy")]
    [SerializeField] private Transform artContainer;

    public CharacterArt CharacterArt { get; private set; }
    public CharacterAccessories CharacterAccessories { get; private set; }

    public override GameObject ArtRoot
    {
        get { return CharacterArt.gameObject; }
    }

    [Header("PFX")]
    [SerializeField] private ParticleSystem pfxSleeping;    

    private Transform parentTransform;    
    private bool onInteractionPoint;
    private CharacterRoam characterRoam;

    public override void StartWorld()
    {
        // The art must exist before base.StartWorld, because the base rotates ArtRoot, which
        // returns this art's GameObject.
        CharacterArt prefabCharacterArt = ResourceManager.GetCharacterArt(InvItem.ItemInfo.PlacementData.ItemObjectResource, true);
        CharacterArt = Instantiate(prefabCharacterArt);
        MeldaRia.Transforms.ParentAndResetTransform(CharacterArt.transform, artContainer);        

        base.StartWorld();

        //Character Roaming
        characterRoam = GetComponent<CharacterRoam>();

        if (characterRoam)
        {            
            // Roaming starts from the item's current position. It is optional and skipped when no
            // CharacterRoam component is attached.
            characterRoam.InitBase(CharacterArt, transform.position);
        }

        // Accessories
        CharacterAccessories = CharacterArt.GetComponent<CharacterAccessories>();
        
        if (CharacterAccessories)
        {
            // Make sure References are set
            CharacterAccessories.SetArt(CharacterArt);

            // Then Refresh
            CharacterAccessories.Refresh(InvItem as InventoryItem_Hatchimal);
        }        

        // On first load don't let player select Hatchimal prior to exiting avatar build, to stop crash which occurs due to both Customise Menu and Placement Mode running at same time
        if (!GameMaster.FTUEManager.HasScreenBeenPassed(FTUE_Consts.ScreenLabels.WaitForCustomiseClose))
        {
            GetComponent<Collider>().enabled = false;
        }
    }    

    protected override void SetStatePlacing(PlacementItem.States _fromState)
    {
        //common handle
        base.SetStatePlacing(_fromState);

        //character specific handle
        this.CharacterArt.SetHeldAnim(true);

        // Being picked up ends any sleep particles and sitting or sleeping voice lines started in
        // PostStackedItem.
        pfxSleeping.Stop(true);

        AudioController.Stop("VO_Hatch_Sitting");
        AudioController.Stop("VO_Hatch_Sleeping");
    }

    //This is playing every time a Hatchimal NPC is tapped by player
    public override void Selected()
    {                       
        base.Selected();

        // IF Selecting our own plushy & Not in Inv & FTUE Completed 
        if (CharacterAccessories && PlacementManagerIndoor.HouseData.hatchimalInstanceId == InvItem.InstanceId && !PanelManager.Instance.IsScreenEnabled(PanelID.InventorySelection) && GameMaster.FTUEManager.IsFTUECompleted)
        {
            // Show Accessory Edit
            InventoryItem_Hatchimal hatchimalData = InvItem as InventoryItem_Hatchimal;
            GameMaster.PlacementManagerIndoor.ShowAccessoryEditor(hatchimalData);
        }
        else
        {
            // Default behaviour
            AudioController.Play(DataLoader.AudioDatabase.GetAudioGeneric(GenericSounds.HatchimalsHello));
        }        
    }

    protected override void OnDropped(DropResult _result)
    {
        base.OnDropped(_result);

        if (_result == DropResult.Success)
        {
            //do not idle when dropped
            this.CharacterArt.SetHeldAnim(false);
            
            //first hatchi dropped
            if (!GameMaster.PlacementManagerIndoor.HasAssignedHatchimal)
            {
                // The first successful drop makes this character the assigned hatchimal when none
                // is assigned yet.
                GameMaster.PlacementManagerIndoor.SetAssignedHatchimal(this);                 
            }
        }
        else
        {      
            //if dropping this principle hatchimal, keep it assigned
            if (GameMaster.PlacementManagerIndoor.AssignedHatchimal == this)
            {
                GameMaster.PlacementManagerIndoor.SetAssignedHatchimal(this);
            }                
        }
    }

    public override void PutBackInInventory() {
        //if assigned hatchimal is this
        if (GameMaster.PlacementManagerIndoor.AssignedHatchimal == this)
        {
            // The assignment is cleared before the base returns the item to the inventory.
            GameMaster.PlacementManagerIndoor.SetAssignedHatchimal(null);
        }

        base.PutBackInInventory();
    }

    protected override ItemFlags GetDefaultFlags()
    {
        // Adds the Transient flag on top of the base flags.
        return base.GetDefaultFlags() | ItemFlags.Transient;
    }

    protected override void PostStackedItem()
    {
        base.PostStackedItem();

        //update animation, pose
        if (ParentStackItem)
        {
            //set for normal character
            CharacterArt.SetBoolByHash(GetAnimHash(ParentStackItem.Interaction), true);

            switch (ParentStackItem.Interaction)
            {
                case InteractionType.Sit:
                    AudioController.Play("VO_Hatch_Sitting");
                    break;

                case InteractionType.Sleep:
                    AudioController.Play("VO_Hatch_Sleeping");
                    break;
            }

            if (ParentStackItem.Interaction == InteractionType.Sleep)
            {
                pfxSleeping.Play(true);                
            }
            else
            {
                pfxSleeping.Stop(true);                
            }
        }
    }

    private int GetAnimHash(InteractionType _interactionType)
    {
        switch (_interactionType)
        {
            case InteractionType.Sit:
                return CharacterArt.animHashSit;

            case InteractionType.Sleep:
                return CharacterArt.animHashSleep;

            case InteractionType.Bounce:
                return CharacterArt.animHashBounce;
        }

        // 0 is returned for any interaction without a mapped animation.
        return 0;
    }
}
