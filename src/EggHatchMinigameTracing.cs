/*
 * Runs the tracing step with no per-frame work of its own. Progress is read straight from the
 * shape component, and ending hides the shape, stops its rub loop and plays the despawn sound.
 */
using UnityEngine;

public class EggHatchMinigameTracing : EggHatchMinigame
{
    DrawTextureErase shapeToTrace;
    float lastProgress;

    public EggHatchMinigameTracing(MinigameHatching _manager, DrawTextureErase _shapeToTrace)
    {
        manager = _manager;
        shapeToTrace = _shapeToTrace;
    }

    #region Start/Update
    public override void StartMinigame()
    {
        base.StartMinigame();
        AudioController.Play("Egg_Heart_Appear");
    }

    public override float GetMinigameProgress()
    {
        return shapeToTrace.GetProgress();
    }
    #endregion
    public override void StartEndMinigame()
    {
        base.StartEndMinigame();
        shapeToTrace.gameObject.SetActive(false);

        AudioController.Stop("Egg_Heart_Rub_Lp");
        AudioController.Play("Egg_Heart_DeSpawn");
    }
}
