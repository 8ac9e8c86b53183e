/*
 * Works out the device's country once and caches it: on Android the default Java locale's country
 * code is first written to PlayerPrefs, then the stored code is upper-cased and matched against
 * the Regions names.
 */
using System;
using UnityEngine;


public class RegionDetect
{
    public enum Regions
    {
        Unknown = 0,
        US, CA, AU, GB, BE, NZ, ES, MX, HK, CN, TW, TH, JP, BR, FR, DE, NL, IT, RU, CH, AR, BO, CL, CO, PA, PR, UY, VE, PE,
        Count,
    }

    private const string playerPrefsKey_Region = "Region";
    private static Regions currentRegion = Regions.Unknown;

    public static Regions GetRegion()
    {
        // Unknown also means not yet detected, so an unmatched code leaves it Unknown and
        // detection runs again on the next call.
        if (currentRegion == Regions.Unknown)
        {
            if (Application.platform == RuntimePlatform.Android)
                GetAndroidRegion();
            string language = PlayerPrefs.GetString(playerPrefsKey_Region).ToUpper();
            // Enum names are compared, so a stored "gb" becomes "GB" and matches Regions.GB; Count
            // only bounds the loop.
            for (Regions i = Regions.US; i < Regions.Count; i++)
            {
                if (i.ToString() == language)
                {
                    currentRegion = i;
                    break;
                }
            }
            PlayerPrefs.SetString("Reg", language);
        }
        
        return currentRegion;
    }

    static void GetAndroidRegion()
    {
        AndroidJavaClass locale = new AndroidJavaClass("java.util.Locale");
        AndroidJavaObject defaultLocale = locale.CallStatic<AndroidJavaObject>("getDefault");
        string rslt = defaultLocale.Call<string>("getCountry");
        PlayerPrefs.SetString(playerPrefsKey_Region, rslt);
    }
}
