/*
 * Switches two sets of objects on or off depending on whether the server's current weekday is
 * among the selected days, checked whenever the component is enabled or Refresh is called.
 */
using UnityEngine;

public class DisableOnDay : MonoBehaviour
{
    public enum DayOfWeek
    {
        Sunday      = 1 << 0,
        Monday      = 1 << 1,
        Tuesday     = 1 << 2,
        Wednesday   = 1 << 3,
        Thursday    = 1 << 4,
        Friday      = 1 << 5,
        Saturday    = 1 << 6,
    }

    [EnumFlags]
    [SerializeField] private DayOfWeek affectedDays;
    [SerializeField] private GameObject[] toEnable;
    [SerializeField] private GameObject[] toDisable;
    private int dayOfWeek;
    private bool isAffectedDay;

    private void OnEnable()
    {
        Refresh();
    }

    public void Refresh()
    {
        // Sunday is 0, so Wednesday gives 1 << 3 = 8, which matches the Wednesday flag bit.
        dayOfWeek = 1 << (int)PlayFabManager.ServerNowTime.DayOfWeek;
        isAffectedDay = (affectedDays & (DayOfWeek)dayOfWeek) == (DayOfWeek)dayOfWeek;
        for(int i = 0; i < toDisable.Length; i++)
        {
            toDisable[i].SetActive(!isAffectedDay);
        }
        for (int i = 0; i < toEnable.Length; i++)
        {
            toEnable[i].SetActive(isAffectedDay);
        }
    }
}
