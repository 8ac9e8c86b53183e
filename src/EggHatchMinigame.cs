/*
 * Base class for the hatching minigame steps: subclasses override the start, update and end hooks
 * and report progress. They call UpdateInactivity on idle frames to play a waiting cue.
 */
using UnityEngine;

abstract public class EggHatchMinigame
{
    readonly int inactiveTime = 2;

    protected MinigameHatching manager;
    protected float inactiveTimer;

    public virtual void StartMinigame()
    {
    }

    public virtual void UpdateMinigame(float _dTime)
    {
    }

    public virtual void StartEndMinigame()
    {
    }

    public abstract float GetMinigameProgress();

    public virtual void UpdateEndMinigame(float _dTime)
    {
    }

    public virtual void FinishEndMinigame()
    {
    }

    protected void UpdateInactivity(float _dTime)
    {
        inactiveTimer += _dTime;

        // The cue plays once accumulated time passes two, about 2.02 s at 60 fps, and counting
        // restarts. Subclasses zero inactiveTimer on player input.
        if(inactiveTimer > inactiveTime)
        {
            AudioController.Play("Egg_WaitingForPlayer");
            inactiveTimer = 0f;
        }
    }
}
