/*
 * Makes a roamer wander on a Landscape grid. Each wait reset picks a random free cell on an
 * unlocked plot from a square around the roamer and points it there, with durations rolled from
 * RoamData. An anchored roamer, the default, reuses its candidate list until it is empty; an
 * unanchored one rebuilds it on every wait reset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MeldaRia;

public class CharacterRoamOutdoor : CharacterRoam {
    Landscape targetLandscape;
    bool isAnchored;

    List<Vector2Int> possibleGridPos = new List<Vector2Int>();

    #region Public Callable Functions

    public virtual void Init(CharacterArt _characterArt, Vector3 _position, Landscape _landscape, bool _updateGridOnLoop = false) {
        InitBase(_characterArt, _position);

        targetLandscape = _landscape;
        isAnchored = !_updateGridOnLoop;
    }

    public override void Subscribe() {
        base.Subscribe();
        SetRoam(true);
    }

    public override void SetRoam(bool _roaming) {
        base.SetRoam(_roaming);
        // Rebuilds candidates and restarts at Waiting with a fresh wait and target.
        UpdateGridTargets();
        ResetWaitTime();
        currentState = RoamingStates.Waiting;
    }

    public override void SetPosition(Vector3 _newPos) {
        base.SetPosition(_newPos);
        UpdateGridTargets();
        GetNewTargetGridPos();
    }

    protected override void ResetCooldownTime() {
        // Before Subscribe there is no RoamData, so cooldown is 0 and never blocks.
        if (myRoamData != null) {
            cooldownTime = myRoamData.averageCooldownTime + UnityEngine.Random.Range(0, myRoamData.offsetCooldownTime);
        }
        else {
            cooldownTime = 0;
        }
        cooldownTimer = 0;
    }

    //updates the timeVal for the given state
    protected override void ResetInteractTime() {
        interactTime = myRoamData.averageInteractTime + UnityEngine.Random.Range(0, myRoamData.offsetInteractTime);
        interactTimer = 0;
        myCharacterArt.SetWalkAnim(false);
    }

    protected override void ResetWalkTime() {
        myCharacterArt.SetWalkAnim(true);
    }

    protected override void ResetWaitTime() {
        waitTime = myRoamData.averageWaitTime + UnityEngine.Random.Range(0, myRoamData.offsetWaitTime);
        waitTimer = 0;

        // Anchored roamers keep the cells found around their earlier position; an empty list
        // forces a rebuild.
        if (!isAnchored || possibleGridPos.Count <= 0) {
            UpdateGridTargets();
        }

        GetNewTargetGridPos();
        myCharacterArt.SetWalkAnim(false);

    }

    void GetNewTargetGridPos() {
        // With no candidates the previous target and facing are kept.
        if (possibleGridPos.Count <= 0) { return; }

        Vector3 targetLocalPos = Consts.Vec3Zero;
        targetLandscape.GridPosToLocalWorldPos(possibleGridPos[UnityEngine.Random.Range(0, possibleGridPos.Count)], ref targetLocalPos);

        targetPosition = targetLandscape.transform.position + targetLocalPos;
        // Rotate turns toward this facing before Walk moves there.
        forward = (targetPosition - position).normalized;
        targetRotation = Quaternion.LookRotation(forward, Vector3.up);
    }

    public void UpdateGridTargets() {
        if (!targetLandscape) { return; }

        possibleGridPos.Clear();

        Vector2Int test = Vector2Int.zero;
        targetLandscape.LocalWorldPosToGridPos(myTrans.localPosition, ref test);

        for (int i = 0; i < myRoamData.maxDistance; i++) {
            for (int j = 0; j < myRoamData.maxDistance; j++) {
                // Worked window: maxDistance 5 gives RoundToInt(2.5) = 2 (halves round to even),
                // so cells run from test+2 down to test-2, a 5 by 5 square. maxDistance 4 gives
                // offset 2, so cells run from test+2 down to test-1.
                int x = i - Mathf.RoundToInt(myRoamData.maxDistance / 2f);
                int y = j - Mathf.RoundToInt(myRoamData.maxDistance / 2f);

                x = test.x - x;
                y = test.y - y;

                // Cells outside the landscape are dropped before any grid lookup.
                if (x < 0 || x >= targetLandscape.width || y < 0 || y >= targetLandscape.height) { continue; }

                Landscape.GridStates gridState = targetLandscape.GetGridState(x, y);
                Landscape.GridPlotIDs plotID = targetLandscape.GetGridPlotID(x, y);
                bool plotUnlocked = GameMaster.PlacementManagerLandscape.GetPlotUnlockedStatus(plotID) == PlacementItemLandscapePlot.PlotStates.Unlocked;

                if (gridState == Landscape.GridStates.Free && plotUnlocked) {
                    possibleGridPos.Add(new Vector2Int(x, y));
                }
            }
        }
    }

    #endregion

    protected override void Wait() {
        base.Wait();
    }

    protected override void Rotate() {
        base.Rotate();
    }

    protected override void Walk() {
        base.Walk();
    }

    protected override void Roam() {
        base.Roam();
    }

    protected override void NextState() {
        base.NextState();
    }
}
