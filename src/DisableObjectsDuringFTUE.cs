/*
 * Sets two object lists on each enable from first-time-experience completion: objectsToEnable are
 * active only while it is unfinished, and objectsToDisable only once it is finished.
 */
using UnityEngine;
using MeldaRia;

public class DisableObjectsDuringFTUE : MonoBehaviour
{
    public GameObject[] objectsToEnable;
    public GameObject[] objectsToDisable;
    public string firstScreenBeforeToApply;
    public string lastScreenToApply;

    private void OnEnable()
    {
        // The lists are set when either screen name is empty, or when the first screen has been
        // shown and the last has not; otherwise both lists keep their current state.
        if (string.IsNullOrEmpty(firstScreenBeforeToApply) || string.IsNullOrEmpty(lastScreenToApply) ||
            (FTUEProjectLinker.FTUEManager.HasScreenAlreadyBeenShown(firstScreenBeforeToApply, false) && !FTUEProjectLinker.FTUEManager.HasScreenAlreadyBeenShown(lastScreenToApply, false)))
        {
            for (int i = 0; i < objectsToEnable.Length; i++)
                objectsToEnable[i].SetActive(!FTUEProjectLinker.FTUEManager.IsFTUECompleted);

            for (int i = 0; i < objectsToDisable.Length; i++)
                objectsToDisable[i].SetActive(FTUEProjectLinker.FTUEManager.IsFTUECompleted);
        }
    }
}
