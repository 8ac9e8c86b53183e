using System;
using UnityEngine;


/// <summary>
/// Class that contains the methods called by the numerous flag button, which changes to displayed language.
/// </summary>
public class LocNotifier : MonoBehaviour
{
    
    public void ChangeToNextLanguage()
    {
        ChangeLanguage(true);
    }

    public void ChangeToPreviousLanguage()
    {
        ChangeLanguage(false);
    }

    void ChangeLanguage(bool increase)
    {
        // Steps through the enum and wraps around. With 3 languages, next from 2 gives 0 and
        // previous from 0 gives 2.
        LocLanguages 
            count = (LocLanguages) Enum.GetValues(typeof (LocLanguages)).Length,
            current = LocManager.instance.currentLanguage,
            newLang = current + (increase ? 1 : -1);
        if (newLang >= count)
        {
            newLang = 0;
        }
        else if (newLang < 0)
        {
            newLang = count - 1;
        }
        //set it on the LocManager, save it and end the process
        LocManager.instance.SetLanguage(newLang);
        // Each change through this component is saved at once.
        LocManager.instance.SaveLanguageSelection();
    }

    public void ChangeLanguage(int a_language)
    {
        // The int is cast as is, so it must be a LocLanguages value.
        LocManager.instance.SetLanguage((LocLanguages)a_language);
        LocManager.instance.SaveLanguageSelection();
    }
}
