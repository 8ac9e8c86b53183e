/*
 * Runs the rocking step. Device tilt is accumulated into a clamped roll target that the egg chases
 * each frame. Each time the egg leans far enough toward the current goal side, a round is counted
 * and the side flips. After the required rounds, it hides the goal marker and asks the manager to
 * finish.
 */
using UnityEngine;

public class EggHatchMinigameRocking : EggHatchMinigame
{
    EggHatchingArt egg;

    GameObject rollGoal;
    Transform rollGoalPivot;
    Animator animRollGoal;

    float deviceRoll;

    float tiltSensitivity = 15f;
    bool targetLeanLeft;
    int tiltCount;
    int winTiltCount;

    float nearThreshold;

    Vector3 velocity;

    public EggHatchMinigameRocking(MinigameHatching _manager, int _winTiltCount,
        GameObject _rollGoal, Transform _rollGoalPivot, Animator _animRollGoal, float _nearThreshold, float _eggRollDamp, EggHatchingArt _egg)
    {
        manager = _manager;
        egg = _egg;
        egg.SetRollDamp(_eggRollDamp);

        animRollGoal = _animRollGoal;
        rollGoalPivot = _rollGoalPivot;
        rollGoal = _rollGoal;
        rollGoal.SetActive(true);

        nearThreshold = _nearThreshold;

        // The starting goal side is random.
        targetLeanLeft = Random.Range(0f, 1f) > 0.5f;
        winTiltCount = _winTiltCount;
        tiltCount = 0;

        UpdateAcceleration();
        RefreshRoalGoal();
    }

    private void UpdateAcceleration()
    {
        // deviceRoll adds up tilt rather than reading an absolute angle: each frame it subtracts
        // acceleration.x times 15, then clamps to plus or minus the max tilt. With a max of 30 and
        // x held at 0.2, it moves 3 degrees per frame toward -30.
        deviceRoll = Mathf.Clamp(
            deviceRoll - Input.acceleration.x * tiltSensitivity,
            -egg.GetMaxEggTiltAngle(),
            egg.GetMaxEggTiltAngle());
    }

    #region Start/Update
    public override void StartMinigame()
    {
        base.StartMinigame();
    }

    public override void UpdateMinigame(float _dTime)
    {
        base.UpdateMinigame(_dTime);

        // Update device tilt 
        UpdateAcceleration();

        // Update camera parallax based on egg rotation
        manager.cameraAnim.SetFloat("TiltDirection", egg.GetEggRoll() / egg.GetMaxEggTiltAngle());

        egg.SetEggRollTarget(deviceRoll);
        egg.RollEgg(_dTime);

        // Check win condition for this round
        float dir = targetLeanLeft ? -1f : 1f;
        // The roll is signed toward the goal side and padded by nearThreshold, so the round counts
        // a little before full tilt. With a max of 30, a threshold of 5 and a left goal, a roll of
        // -25 gives (25 + 5) / 30 = 1.
        float eggRoll = ((egg.GetEggRoll() * dir) + nearThreshold) / egg.GetMaxEggTiltAngle();

        if (eggRoll >= 1)
        {
            NextRound();
        }
    }

    private void NextRound()
    {
        tiltCount++;
        Haptics.Play(HapticTypes.MediumImpact);

        // Change lean direction
        targetLeanLeft = !targetLeanLeft;

        // If done, complete minigame
        if (tiltCount >= winTiltCount)
        {
            rollGoal.SetActive(false);
            manager.FinishMinigame();
            AudioController.Play("Egg_TapMoment_Tap");
        }
        // Otherwise, progress the minigame
        else
        {
            // Restarts layer 0 from time 0 so the animation replays every round.
            animRollGoal.Play("NextRound", 0, 0);
            AudioController.Play("Egg_TapMoment_Tap");
        }
    }
    #endregion

    #region Calc
    public void RefreshRoalGoal()
    {
        float dir = targetLeanLeft ? -1f : 1f;
        Quaternion euler = Quaternion.Euler(new Vector3(0, 0, egg.GetMaxEggTiltAngle() * dir));

        rollGoalPivot.rotation = euler;
        // The goal pivot goes where the egg sits at full tilt toward the goal side, using the
        // egg's own position curves.
        Vector3 pos = egg.GetEggRollPos(1, targetLeanLeft);

        rollGoalPivot.localPosition = pos;
    }
    #endregion

    public override float GetMinigameProgress()
    {
        // For example, 2 rounds out of 4 gives 0.5.
        return (float)tiltCount / winTiltCount;
    }

    public override void StartEndMinigame()
    {
        base.StartEndMinigame();
        AudioController.Stop("Egg_TapMoment_Lp");
    }
}
