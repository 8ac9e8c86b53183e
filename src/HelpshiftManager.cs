/*
 * Wraps the Helpshift SDK. Awake installs it, and ShowFAQs opens either the FAQ list or a single
 * privacy or terms FAQ with a shared config map, always through the parental gate. The first
 * instance becomes the static Instance, but every instance still installs the SDK.
 */
using Helpshift;
using System.Collections.Generic;
using UnityEngine;

public class HelpshiftManager : MonoBehaviour
{
    // Singleton interface
    public static HelpshiftManager Instance = null;

    public Helpshift.HelpshiftSdk helpshiftObject = null;
    private Dictionary<string, object> configMap;

    public enum HelpshiftPopupType
    {
        FAQs,
        Privacy,
        Terms
    }

    private Dictionary<string, object> ConfigMap
    {
        get
        {
            // Built once on first use and reused by every popup. Its single entry turns off
            // contact-us in the SDK screens.
            if (this.configMap == null)
            {
                this.configMap = new Dictionary<string, object>();
                this.configMap.Add("enableContactUs", "CONTACT_US_NEVER");
            }
            return configMap;
        }
    }

    public bool isInitialised { get { return helpshiftObject != null; } }

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }

        helpshiftObject = Helpshift.HelpshiftSdk.getInstance();

        helpshiftObject.install("YOUR_HELPSHIFT_API_KEY", "helpdesk.example", "YOUR_HELPSHIFT_APP_ID", null);
    }

    public void ShowFAQs(HelpshiftPopupType _type = HelpshiftPopupType.FAQs)
    {
        // Does nothing until Awake has obtained the SDK instance.
        if (isInitialised)
        {
            System.Action action = null;
            switch (_type)
            {
                case HelpshiftPopupType.FAQs:
                    action = () =>
                    {
                        helpshiftObject.showFAQs(ConfigMap);
                    };
                    break;

                case HelpshiftPopupType.Privacy:
                    action = () =>
                    {
                       helpshiftObject.showSingleFAQ("privacy_ID", ConfigMap);
                    };
                    break;

                case HelpshiftPopupType.Terms:
                    action = () =>
                    {
                        helpshiftObject.showSingleFAQ("terms_ID", ConfigMap);
                    };
                    break;
            }            

            // The SDK call is wrapped in an action and handed to the parental gate rather than run
            // here.
            UIMaster.ParentalGate.Show(action);            
        }
    }
}
