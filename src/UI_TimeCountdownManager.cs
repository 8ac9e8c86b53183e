using System;

/// <summary>
/// The weekend store window, in server time (UTC): it is open on Saturday and Sunday and closes at
/// the midnight that ends Sunday.
/// </summary>
public static class UI_TimeCountdownManager
{
    /// <summary>
    /// The coming Sunday midnight (the start of the next Monday, UTC); on a Monday it is a week
    /// away.
    /// </summary>
    public static DateTime SundayMidnightTime
    {
        get
        {
            DateTime today = PlayFabManager.ServerNowTime.Date;
            int daysToMonday = ((int)DayOfWeek.Monday - (int)today.DayOfWeek + 7) % 7;
            if (daysToMonday == 0)
            {
                daysToMonday = 7;
            }
            return DateTime.SpecifyKind(today.AddDays(daysToMonday), DateTimeKind.Utc);
        }
    }

    public static bool IsWeekendStoreVisible()
    {
        DayOfWeek day = PlayFabManager.ServerNowTime.DayOfWeek;
        return day == DayOfWeek.Saturday || day == DayOfWeek.Sunday;
    }
}
