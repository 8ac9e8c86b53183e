/*
 * Steps every registered roamer each frame, then matches roamers by squared distance: first
 * against registered interaction objects, then against each other. Roamers and objects register
 * through the Subscribe and Unsubscribe methods. Init must run before the first Update so the
 * squared thresholds are set. Roamer groups live in two maps: roamer hash to group Guid, and Guid
 * to member list. LeaveInteractionGroup shrinks or dissolves both together. SimulateAFKTime turns
 * offline minutes into completed object interactions without moving anyone.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using MeldaRia;

public class CharacterManager : MonoBehaviour {
    /// <summary>
    /// Static, so the AFK popup appears at most once across all managers while the class stays
    /// loaded.
    /// </summary>
    private static bool shownInteractionMessage = false;


    /// <summary>
    /// Both thresholds are stored squared so tests can compare against Vector3.SqrMagnitude without
    /// a square root. Until Init runs they are 0 and no distance test can pass.
    /// </summary>
    private float interactionThresholdSqr;
    private float swimDistanceThresholdSqr;

    List<CharacterRoam> subscribedRoamers = new List<CharacterRoam>();
    /// <summary>
    /// Keyed by each roamer's GetHashCode. Every path that adds or removes a roamer here does the
    /// same to its list in interactionGroups.
    /// </summary>
    Dictionary<int, Guid> interactionGroupsID = new Dictionary<int, Guid>();
    Dictionary<Guid, List<CharacterRoam>> interactionGroups = new Dictionary<Guid, List<CharacterRoam>>();
    List<RoamingInteractionObject> roamingInteractiveObjects = new List<RoamingInteractionObject>();

    #region Hatchimal Amounts

    private static CharacterDatabase CharacterManagerData {
        get { return DataLoader.CharacterDatabase; }
    }

    public static AnimationCurve NumberOfVisitorsCurve {
        get { return CharacterManagerData.numberOfVisitors; }
    }

    public static int NumberOfVisitors {
        get {
            // The curve is sampled at the giggle tree level and rounded up, so a value of 2.1
            // gives 3 visitors and exactly 2.0 gives 2.
            float val = NumberOfVisitorsCurve.Evaluate(GameMaster.PlacementManagerLandscape.GetGiggleTreeLevel());
            return Mathf.CeilToInt(val);
        }
    }
    #endregion

    public void Init() {
        interactionThresholdSqr = CharacterManagerData.interactionThreshold * CharacterManagerData.interactionThreshold;
        swimDistanceThresholdSqr = RoamingInteractionSwimmable.SwimDistanceThreshold * RoamingInteractionSwimmable.SwimDistanceThreshold;
    }

    // Update is called once per frame
    void Update() {
        // Roamers advance first so the proximity checks below see this frame's positions and
        // timers. Destroyed roamers still in the list fail the Unity null check and are skipped.
        for (int i = 0; i < subscribedRoamers.Count; i++) {
            if (subscribedRoamers[i]) {
                subscribedRoamers[i].UpdateRoaming();
            }
        }
        TryInteractWithInteractionPoints();
        UpdateInteractionGroups();
    }



    public void SimulateAFKTime(TimeSpan _time) {
        //number of interactions = afk / timePerInteractPerHatchimal
        int numInteractions = (int)(_time.TotalMinutes / TitleDataManager.HatchTitleData.miscData.timePerInteractPerHatchimal);

        if (roamingInteractiveObjects.Count <= 0) {
            numInteractions = 0;
        }

        if (numInteractions > 0) {
            if (!shownInteractionMessage) {

                UIMaster.PopupManager.PopupOrQueue(new Popup.PopupInfo(null) {
                    popupId = Popup.PopupIDs.Visitors,
                    messageLabelsID = LocIDs.HatchimalAdmired,
                    messageSubstrings = new string[] { numInteractions.ToString() },
                    titleLabelsID = LocIDs.Awesome,
                    confirmData = new Popup.PopupCallbackData(LocIDs.Confirm_Ok, null),
                });
                shownInteractionMessage = true;
            }

            for (int i = 0; i < numInteractions; i++) {
                // Each pick is independent, so one object can receive several completions.
                RoamingInteractionObject target = roamingInteractiveObjects.GetRandom<RoamingInteractionObject>();
                if (target) {
                    target.InteractComplete(true);
                }
            }
        }
    }

    //INFO: Currently does not support interacting directly after doing a rotating.. which means characters prefer to do rotaing after a walk phase..
    void TryInteractWithInteractionPoints() {

        for (int i = 0; i < subscribedRoamers.Count; i++) {
            if (!subscribedRoamers[i]) {
                continue;
            }
            // Each roamer gets SetSwimming(false) once per frame, before any SetSwimming(true)
            // from a nearby swimmable. CharacterRoam.SetSwimming relies on this pairing to notice
            // when the roamer has left the water.
            subscribedRoamers[i].SetSwimming();

            for (int j = 0; j < roamingInteractiveObjects.Count; j++) {

                CharacterRoam roaming = subscribedRoamers[i];
                RoamingInteractionObject roamingObjc = roamingInteractiveObjects[j];

                // Once a roamer starts an interaction, possibly with an earlier object in this
                // loop, the remaining objects are skipped and it gets no SetSwimming(true) this
                // frame.
                if (roaming.IsInInteraction()) {
                    continue;
                }

                // Swimming counts as cooldown here, so a swimming roamer never starts a point
                // interaction, though its swim state is still refreshed below.
                bool inCooldown = roaming.IsInCooldown() || roaming.IsSwimming;

                //INFO: This interaction works for point interactions and swimmable interactions

                //INFO: Interaction logic for point interactions
                //1. Check if roaming is cooldowned
                //2. Check distance to interaction point
                //3. Check if the interaction object accepts the roamer
                //4. Set roaming states to interacting

                //INFO: Additonal interaction logic for swimmable interactions
                //5. Check against short distance threshold (Implies swimming should be triggered)
                //6. Trigger swimming on roaming

                float distSqr = Vector3.SqrMagnitude(roaming.transform.position - roamingObjc.transform.position);

                if (distSqr < interactionThresholdSqr) {

                    // The swim check runs even during cooldown. It sits inside the
                    // interaction-radius test, so swimming needs the roamer within both radii.
                    if (distSqr < swimDistanceThresholdSqr && roamingObjc.SwimmableObject) {
                        roaming.SetSwimming(true);
                    }

                    if (!inCooldown) {
                        // The object decides whether it accepts the roamer. StartInteracting can
                        // still refuse if cooldown or another interaction is active.
                        if (roamingObjc.TryInteract(roaming)) {
                            roaming.StartInteracting(roamingObjc);
                        }
                    }
                }
            }
        }
    }

    void UpdateInteractionGroups() {
        for (int i = 0; i < subscribedRoamers.Count; i++) {
            // Pairs are ordered, so each pair is visited as (i, j) and (j, i); the second visit
            // sees any group the first one formed.
            for (int j = 0; j < subscribedRoamers.Count; j++) {
                if (i == j) {
                    continue;
                }

                CharacterRoam roaming1 = subscribedRoamers[i];
                CharacterRoam roaming2 = subscribedRoamers[j];
                if (!roaming1 || !roaming2) {
                    continue;
                }


                //INFO: Check if either character is in a incompatible state
                if (roaming1.IsInCooldown() || roaming2.IsInCooldown()) {
                    continue;
                }

                // Only pairs where both are busy are skipped. One roamer already in a group can
                // still pull the other in through the onboarding branch.
                if (roaming1.IsInInteraction() && roaming2.IsInInteraction()) {
                    continue;
                }
                if (roaming1.IsInInteractionObject() || roaming2.IsInInteractionObject()) {
                    continue;
                }

                if (roaming1.IsSwimming || roaming2.IsSwimming) {
                    continue;
                }

                int r1Hash = roaming1.GetHashCode();
                int r2Hash = roaming2.GetHashCode();

                bool r1HasGroupID = interactionGroupsID.TryGetValue(r1Hash, out Guid r1GroupID);
                bool r2HasGroupID = interactionGroupsID.TryGetValue(r2Hash, out Guid r2GroupID);

                // Two grouped roamers are never merged, whether their groups are the same or
                // different.
                if (r1HasGroupID && r2HasGroupID) {
                    continue;
                }

                float distSqr = Vector3.SqrMagnitude(roaming1.transform.position - roaming2.transform.position);

                if (distSqr < interactionThresholdSqr) {

                    //INFO: Onboarding 
                    if (r1HasGroupID || r2HasGroupID) {
                        int hashedR = r1HasGroupID ? r2Hash : r1Hash;
                        Guid ID = r1HasGroupID ? r1GroupID : r2GroupID;
                        CharacterRoam roamingForJoin = r1HasGroupID ? roaming2 : roaming1;

                        List<CharacterRoam> theGroup = interactionGroups[ID];

                        // The centroid covers current members only, before the joiner is added.
                        // Example: members at (0,0,0) and (2,0,0) give (1,0,0). A joiner at
                        // (1,0,1.5) is 2.25 squared units away and joins if the threshold exceeds
                        // that.
                        Vector3 avgPos = Consts.Vec3Zero;

                        for (int k = 0; k < theGroup.Count; k++) {
                            avgPos += theGroup[k].transform.position;
                        }

                        avgPos /= theGroup.Count;

                        if (Vector3.SqrMagnitude(roamingForJoin.transform.position - avgPos) < interactionThresholdSqr) {
                            interactionGroupsID.Add(hashedR, ID);

                            for (int k = 0; k < theGroup.Count; k++) {
                                // Existing members are usually still interacting, so their
                                // interaction does not restart. The group overload sets
                                // targetRotation before its check, though, so they still turn
                                // toward the new centroid.
                                theGroup[k].StartInteracting(theGroup, avgPos);
                            }

                            theGroup.Add(roamingForJoin);
                            roamingForJoin.StartInteracting(theGroup, avgPos);
                        }

                    }
                    else {
                        // Neither roamer had a key (checked above), so the two Add calls cannot
                        // hit a duplicate.
                        Guid newGroupID = Guid.NewGuid();

                        interactionGroupsID.Add(r1Hash, newGroupID);
                        interactionGroupsID.Add(r2Hash, newGroupID);

                        roaming1.StartInteracting(roaming2);
                        roaming2.StartInteracting(roaming1);

                        interactionGroups.Add(newGroupID, new List<CharacterRoam> { roaming1, roaming2 });
                    }
                }
            }
        }
    }

    public void LeaveInteractionGroup(CharacterRoam _roaming) {
        if (interactionGroupsID.TryGetValue(_roaming.GetHashCode(), out Guid ID)) {

            List<CharacterRoam> group = interactionGroups[ID];

            // A group of two cannot survive a departure, so it is dissolved. Each member is
            // unmapped before StopInteracting because StopInteracting calls back into this method;
            // the nested call must find no entry rather than recurse.
            if (group.Count < 3) {
                for (int i = 0; i < group.Count; i++) {
                    interactionGroupsID.Remove(group[i].GetHashCode());
                    group[i].StopInteracting();
                }

                interactionGroups.Remove(ID);
            }
            else {
                // With three or more members only the leaver is removed; the rest keep
                // interacting.
                interactionGroups[ID].Remove(_roaming);
                interactionGroupsID.Remove(_roaming.GetHashCode());
            }
        }
    }

    public GameObject GetCharacterPrefab() {
        if (GameMaster.PlacementManager.CurrentEnvironmentType == EnvironmentTypes.Indoor) {
            return CharacterManagerData.indoorHatchimal;
        }
        return CharacterManagerData.outdoorHatchimal;
    }
    public GameObject GetCharacterPrefabVisitor() {
        return CharacterManagerData.visitorHatchimal;
    }

    public CharacterRoam.RoamData SubscribeRoamer(CharacterRoam _roamer) {
        subscribedRoamers.Add(_roamer);
        // The roamer uses this RoamData for its time rolls and roam range.
        return CharacterManagerData.GetRoamData();
    }

    public void UnsubscribeRoamerSLOW(CharacterRoam _roamer) {
    }

    public void UnsubscribeRoamer(CharacterRoam _roamer) {
        subscribedRoamers.Remove(_roamer);
    }

    public void SubscribeInteractionPoint(RoamingInteractionObject _interactionPoint) {
        // Registered objects are candidates for both live proximity interactions and random AFK
        // completions.
        roamingInteractiveObjects.Add(_interactionPoint);
    }

    public void UnsubscribeInteractionPoint(RoamingInteractionObject _interactionPoint) {
        roamingInteractiveObjects.Remove(_interactionPoint);
    }
}
