/*
 * Drives one egg through a queue of 1 to 3 distinct activities from Swing, Pool and Bed in random
 * order, and then a final Tree step. Each step lasts a random time. The emotion value rises while
 * the egg sits on a locator whose activity matches the current step and falls otherwise; that
 * value sets a Sad, Nutrual or Happy icon. Reaching a matching Tree locator ends the egg: it
 * reports a score to the minigame and destroys itself. Init must run before UpdateHatchimal or the
 * mouse handlers, since it sets the minigame reference.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class EggSittingHatchimal : MonoBehaviour
{
    private enum Emotion
    {
        Sad,
        Nutrual,
        Happy
    }

    [SerializeField]
    private CharacterArt myCharacter;

    [Header("Emotion")]
    [SerializeField]
    [Range(0f, 1f)]
    private float emotionMinHappy = 0.66f;
    [SerializeField]
    [Range(0f, 1f)]
    private float emotionMinNormal = 0.33f;

    [Header("Timing")]
    [SerializeField]
    private float activityTimeMin;
    [SerializeField]
    private float activityTimeMax;

    [Header("Info Icons ")]
    [SerializeField]
    private SpriteRenderer iconEmotion;
    [SerializeField]
    private SpriteRenderer iconActivity;

    [Header("Sprites Emotions")]
    [SerializeField]
    private Sprite spriteHappy;
    [SerializeField]
    private Sprite spriteNormal;
    [SerializeField]
    private Sprite spriteSad;

    [Header("Sprites Activity")]
    [SerializeField]
    private Sprite spriteSwing;
    [SerializeField]
    private Sprite spritePool;
    [SerializeField]
    private Sprite spriteBed;
    [SerializeField]
    private Sprite spriteTree;

    [SerializeField]
    [Range(0f, 0.1f)]
    private float emotionDeltaUp;
    [SerializeField]
    [Range(0f, 0.1f)]
    private float emotionDeltaDown;

    private MinigameEggSitting minigame;
    private EggSittingLocator myLocator;

    private MinigameEggSitting.ActivityType currentActivity;
    private float activityTime;
    private float activityTimer;

    /// <summary>
    /// Steps still to come, with Tree enqueued last; the step being done has already been dequeued
    /// into currentActivity.
    /// </summary>
    private Queue<MinigameEggSitting.ActivityType> requestedActivites = new Queue<MinigameEggSitting.ActivityType>();

    private float emotionValue = 0.5f;

    /// <summary>
    /// Tree is not in this list because ResetActivites appends it on its own.
    /// </summary>
    private readonly MinigameEggSitting.ActivityType[] PossibleActivityTypes = { MinigameEggSitting.ActivityType.Swing, MinigameEggSitting.ActivityType.Pool, MinigameEggSitting.ActivityType.Bed };

    /// <summary>
    /// Starts at Sad, the enum default, so the first icon update with the starting value of 0.5 and
    /// default thresholds counts as a change and sets the Nutrual icon.
    /// </summary>
    private Emotion myEmotion;
    public CharacterArt CharacterArt => myCharacter;

    public void Init(int _index)
    {
        minigame = (MinigameEggSitting)MinigameManager.CurrentMinigameBase;

        ResetActivites();
    }

    private void ResetActivites()
    {
        // The int Random.Range excludes its maximum, so this gives 0 to 2, and adding 1 gives 1 to
        // 3 activities.
        int amount = UnityEngine.Random.Range(0, PossibleActivityTypes.Length) + 1;

        List<MinigameEggSitting.ActivityType> actvities = new List<MinigameEggSitting.ActivityType>(PossibleActivityTypes);
        // The shuffle works on a copy, so PossibleActivityTypes keeps its order; taking the first
        // amount entries gives distinct activities. For example, with amount 2 the queue becomes
        // [Pool, Bed, Tree].
        ListExtensions.Shuffle(actvities);

        for (int i = 0; i < amount; ++i)
        {
            requestedActivites.Enqueue(actvities[i]);
        }

        requestedActivites.Enqueue(MinigameEggSitting.ActivityType.Tree);

        // Peek leaves the queue unchanged; ResetTimer then dequeues the same first step and starts
        // its timer.
        currentActivity = requestedActivites.Peek();
        UdpateActivityIcon();

        ResetTimer();
    }

    private void ResetTimer()
    {
        activityTime = UnityEngine.Random.Range(activityTimeMin, activityTimeMax);
        activityTimer = activityTime;

        currentActivity = requestedActivites.Dequeue();
        UdpateActivityIcon();
    }

    private void FinishActivites()
    {
        // Maps Sad, Nutrual and Happy to scores 1, 2 and 3.
        minigame.FinishEgg((int)myEmotion + 1);

        GameObject.Destroy(gameObject);
    }

    private void UdpateActivityIcon()
    {
        switch (currentActivity)
        {
            case MinigameEggSitting.ActivityType.Swing:
                iconActivity.sprite = spriteSwing;
                break;
            case MinigameEggSitting.ActivityType.Pool:
                iconActivity.sprite = spritePool;
                break;
            case MinigameEggSitting.ActivityType.Bed:
                iconActivity.sprite = spriteBed;
                break;
            case MinigameEggSitting.ActivityType.Tree:
                iconActivity.sprite = spriteTree;
                break;
        }
    }

    private void UdpateEmotionIcon()
    {
        // The Happy threshold is checked last, so it wins over Nutrual. With default thresholds,
        // 0.7 gives Happy, 0.5 gives Nutrual and 0.2 gives Sad.
        var lastEmotion = emotionValue >= emotionMinNormal ? Emotion.Nutrual : Emotion.Sad;

        Emotion newEmotion = emotionValue >= emotionMinHappy ? Emotion.Happy : lastEmotion;

        if (newEmotion == myEmotion)
        {
            return;
        }

        myEmotion = newEmotion;

        switch (myEmotion)
        {
            case Emotion.Happy:
                iconEmotion.sprite = spriteHappy;
                break;
            case Emotion.Nutrual:
                iconEmotion.sprite = spriteNormal;
                break;
            case Emotion.Sad:
                iconEmotion.sprite = spriteSad;
                break;
        }
    }

    public void UpdateHatchimal(float _dTime)
    {
        // The Unity bool check is false for a destroyed locator as well as a null one, so that
        // case counts as off-activity.
        if (myLocator && myLocator.Activity == currentActivity)
        {
            // The Tree step finishes as soon as the egg is on a Tree locator and does not wait for
            // its timer.
            if (currentActivity == MinigameEggSitting.ActivityType.Tree)
            {
                FinishActivites();
            }
            else
            {
                activityTimer -= _dTime;
            }

            if (activityTimer <= 0f)
            {
                ResetTimer();
            }

            // For example, with emotionDeltaUp 0.05, going from 0.5 to the default Happy threshold
            // of 0.66 takes 3.2 seconds on a matching locator.
            emotionValue += emotionDeltaUp * _dTime;
            emotionValue = Mathf.Min(emotionValue, 1f);

            UdpateEmotionIcon();
        }
        else
        {
            emotionValue -= emotionDeltaDown * _dTime;
            emotionValue = Mathf.Max(emotionValue, 0f);
            UdpateEmotionIcon();
        }
    }

    public void RemoveLocator()
    {
        // Expects a locator to be set; it clears the link on both sides.
        myLocator.RemoveHatchimal();
        myLocator = null;
    }

    public void SetLocator(EggSittingLocator _locator, bool _snapPos = false)
    {
        // Any locator held before is left as it is; only RemoveLocator clears the back-reference.
        // A null argument just unlinks this side.
        myLocator = _locator;
        
        if (myLocator)
        {
            myLocator.SetHatchimal(this);

            if (_snapPos)
            {
                transform.position = myLocator.transform.position;
            }
        }
    }

    void OnMouseDown()
    {
        // Pressing the egg registers it with the minigame and releasing it unregisters it; the
        // returned bools are not used.
        ButtonWithCooldown.ForceReset();

        if (minigame.SubscribeHatchimal(this))
        {
            
        };
    }

    void OnMouseUp()
    {
        if(minigame.UnsubscribeHatchimal(this))
        {
            
        }
    }
}
