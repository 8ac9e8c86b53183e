/*
 * Forwards one configured screen label to the FTUE manager's matching-completion call. A None
 * label only logs a warning naming the object's full path, then returns.
 */
using MeldaRia;
using UnityEngine;

public class FTUEAdvance : MonoBehaviour
{
    [SerializeField] FTUE_Consts.ScreenLabels screenToAdvance;

    public void CompleteScreenIfMatching()
    {
        if (screenToAdvance == FTUE_Consts.ScreenLabels.None)
        {
            Debug.LogWarning("Screen To Advance set to 'None' in '" + Transforms.GetFullName(transform)
                + "', not advancing");
            return;
        }

        FTUEProjectLinker.FTUEManager.CompleteScreenIfMatching(screenToAdvance);
    }
}
