/*
 * Keeps a set of buttons non-interactable while the first-time experience is unfinished,
 * optionally only between two screen labels. OnEnable decides once whether the window applies and
 * restores the buttons at once if the experience is already done. Otherwise Update forces them off
 * every frame until completion, then restores them and turns this component off.
 */
using UnityEngine;

public class DisableSuperButtonDuringFTUE : MonoBehaviour
{
    [Header("Enable/Disable objects")]
    [SerializeField] SuperButton[] objectsToDisable;

    [Header("Screen to Match (leave as None for entire FTUE)")]
    [SerializeField] FTUE_Consts.ScreenLabels firstLabelToApply;
    [SerializeField] FTUE_Consts.ScreenLabels lastLabelToApply;

    bool apply = false;

    void OnEnable()
    {
        FTUEManager FTUE = FTUEProjectLinker.FTUEManager;
        // The window is fixed here, on enable. A None last label applies to the whole experience
        // whatever the first label is.
        apply = lastLabelToApply == FTUE_Consts.ScreenLabels.None || (FTUE.HasScreenBeenPassed(firstLabelToApply) && !FTUE.HasScreenBeenPassed(lastLabelToApply));

        if (apply && FTUEProjectLinker.FTUEManager.IsFTUECompleted)
        {
            for (int i = 0; i < objectsToDisable.Length; i++)
            {
                objectsToDisable[i].interactable = true;
            }

            this.enabled = false;
        }
    }

    void Update()
    {
        // When apply is false neither branch runs, so the component stays enabled but idle.
        if (apply && !FTUEProjectLinker.FTUEManager.IsFTUECompleted)
        {
            for (int i = 0; i < objectsToDisable.Length; i++)
            {
                objectsToDisable[i].interactable = false;
            }
        }
        else if (apply)
        {
            for (int i = 0; i < objectsToDisable.Length; i++)
            {
                objectsToDisable[i].interactable = true;
            }

            this.enabled = false;
        }
    }
}
