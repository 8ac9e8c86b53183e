/*
 * Builds analytics event names from an enum and holds them in a queue until PushAllEvents sends
 * each one to the Swrve SDK in insertion order and then empties the list. Names combine a fixed
 * prefix, a category chosen by a switch and the enum member name. SwrveInit configures
 * SwrveComponent.Instance, the same component PushAllEvents sends through.
 */
using SwrveUnity;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

public class SwrveManager : MonoBehaviour
{
    /// <summary>
    /// Member names end up in the event name that is sent, so renaming a member changes the event
    /// recorded on the server.
    /// </summary>
    public enum SwrveEvents
    {
        None = -1,

        First_Interaction = 0,
        First_Load = 1,
        Screen_Visit = 2,

        First_Play = 3,

        Coins_Collected = 4,
        Gems_Collected = 5,

        First_Purchase = 6,
        Minigame_Played = 7,
        Minigame_Reward = 8,

        FTUE_Screen = 9,
        Item_Purchased = 10,
        Daily_Reward = 11,

        Goal_Completed = 12,
        Achievement_Completed = 13,
        Rate_Me_Panel = 14,

        Code_Screen_Visit = 15,
        Code_Scanned = 16,
        Code_Redeemed = 17,
        Accessory_Equiped = 18,

        Gift_Sending = 19,
        Gift_Recciving = 20,
        Sticker_Sending = 21,

        Plot_Unlock = 22,
        Giggle_Tree_Upgrade = 23,

        Code_Count_01 = 24,
        Code_Count_02 = 25,
        Code_Count_03 = 26,
        Code_Count_04 = 27,
        Code_Count_05 = 28,
        Code_Count_06 = 29,
        Code_Count_07 = 30,
        Code_Count_08 = 31,
        Code_Count_09 = 32,
        Code_Count_10 = 33,
        Code_Count_11_15 = 34,
        Code_Count_16_20 = 35,
        Code_Count_21_25 = 36,
        Code_Count_26_Plus = 37,

        Code_FTUE_Scan_Toy = 38,
        Code_FTUE_Scan_Free = 39,
        Code_First_Scan_FTUE_No = 40,
        FTUE_Complete = 41
    }

    /// <summary>
    /// Events wait here between SwrveEvent and PushAllEvents; nothing is sent when they are added.
    /// </summary>
    private List<SwrveEventData> queuedEvents = new List<SwrveEventData>();

    private class SwrveEventData
    {
        public string EventName;
        /// <summary>
        /// May be null when SwrveEvent is called without a payload; it is passed to the SDK
        /// unchanged.
        /// </summary>
        public Dictionary<string, string> EventPayload;
    }

    void OnIdentifySuccessCallback(string statusCode, string swrveId)
    {
        //Success
    }

    void OnIdentifyErrorCallback(long httpErrorcode, string errorMessage)
    {
        //Error
    }

    /// <summary>
    /// Creates a default config and initialises the shared SwrveComponent.
    /// </summary>
    public void SwrveInit()
    {
        var config = new SwrveConfig();
        SwrveComponent.Instance.Init(0, "SWRVE_API_KEY", config);
    }

    string GetSwrveEventString(SwrveEvents _eventID)
    {
        // Example: Coins_Collected becomes Hatchtopia_Final.Currency.Coins_Collected, and the
        // Code_Count members gain two segments, as in Hatchtopia_Final.Codes.Count.Code_Count_01.
        string eventString = "Hatchtopia_Final.";

        // Members matched by no case, such as Rate_Me_Panel, get no category and end up as the
        // prefix plus the name.
        switch (_eventID)
        {
            case SwrveEvents.First_Interaction:
            case SwrveEvents.First_Load:
            case SwrveEvents.First_Play:
                eventString += "First.";
                break;

            case SwrveEvents.Screen_Visit:
            case SwrveEvents.Daily_Reward:
            case SwrveEvents.Accessory_Equiped:
                eventString += "Actions.";
                break;

            case SwrveEvents.FTUE_Screen:
            case SwrveEvents.FTUE_Complete:
                eventString += "FTUE.";
                break;

            case SwrveEvents.Plot_Unlock:
            case SwrveEvents.Giggle_Tree_Upgrade:
                eventString += "Progress.";
                break;

            case SwrveEvents.Coins_Collected:
            case SwrveEvents.Gems_Collected:
                eventString += "Currency.";
                break;

            case SwrveEvents.First_Purchase:
            case SwrveEvents.Item_Purchased:
                eventString += "IAP.";
                break;

            case SwrveEvents.Minigame_Played:
            case SwrveEvents.Minigame_Reward:
                eventString += "Minigames.";
                break;

            case SwrveEvents.Goal_Completed:
            case SwrveEvents.Achievement_Completed:
                eventString += "Milestones.";
                break;

            case SwrveEvents.Code_Screen_Visit:
            case SwrveEvents.Code_Scanned:
            case SwrveEvents.Code_Redeemed:
            case SwrveEvents.Code_FTUE_Scan_Toy:
            case SwrveEvents.Code_FTUE_Scan_Free:
            case SwrveEvents.Code_First_Scan_FTUE_No:
                eventString += "Codes.";
                break;

            case SwrveEvents.Code_Count_01:
            case SwrveEvents.Code_Count_02:
            case SwrveEvents.Code_Count_03:
            case SwrveEvents.Code_Count_04:
            case SwrveEvents.Code_Count_05:
            case SwrveEvents.Code_Count_06:
            case SwrveEvents.Code_Count_07:
            case SwrveEvents.Code_Count_08:
            case SwrveEvents.Code_Count_09:
            case SwrveEvents.Code_Count_10:
            case SwrveEvents.Code_Count_11_15:
            case SwrveEvents.Code_Count_16_20:
            case SwrveEvents.Code_Count_21_25:
            case SwrveEvents.Code_Count_26_Plus:
                eventString += "Codes.Count.";
                break;

            case SwrveEvents.Gift_Sending:
            case SwrveEvents.Gift_Recciving:
            case SwrveEvents.Sticker_Sending:
                eventString += "Social.";
                break;
        }

        // Appending the enum uses its member name, not its number.
        eventString += _eventID;

        return eventString;
    }

    /// <summary>
    /// Add Swrve Event to swrve queue
    /// </summary>
    /// <param name="_eventID">Event ID to call in swrve</param>
    /// <param name="_payload"> Additional tags for swrve event</param>
    public void SwrveEvent(SwrveEvents _eventID, Dictionary<string, string> _payload = null)
    {
        // None is dropped without queuing, so callers can pass it to mean no event.
        if (_eventID == SwrveEvents.None) return;

        SwrveEventData eventData = new SwrveEventData()
        {
            EventName = GetSwrveEventString(_eventID),
            EventPayload = _payload
        };

        queuedEvents.Add(eventData);
    }

    /// <summary>
    /// Call swrve sdk named event function to push to swrve
    /// </summary>
    public void PushAllEvents()
    {
        // Events go out in the order they were queued, then the whole queue is cleared.
        for (int i = 0; i < queuedEvents.Count; i++)
        {
            SwrveComponent.Instance.SDK.NamedEvent(queuedEvents[i].EventName, queuedEvents[i].EventPayload);
        }

        queuedEvents.Clear();
    }
}
