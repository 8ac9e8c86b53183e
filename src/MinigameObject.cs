using UnityEngine;

/// <summary>
/// Base for scene objects driven by the MinigameBase found among their ancestors.
/// </summary>
public class MinigameObject : MonoBehaviour
{
    //This is the base minigame that subscribed to this specific MinigameObject.
    protected MinigameBase minigame;

    public virtual void SetMinigame(MinigameBase _owningMinigame)
    {
        minigame = _owningMinigame;
    }

    private void Start()
    {
        //Only do this on Start so it runs after a MinigameBase has been spawned and subscribed 
        SubscribeToParentMinigame();
    }

    /// <summary>
    /// Unity's overloaded bool check also skips an already destroyed minigame.
    /// </summary>
    private void OnDestroy()
    {
        //minigame is referenced here, as it's SubscribeToParentMinigame is called on Start
        if (minigame)
        {
            //unsubscribe this gameobject to the MinigameBase
            minigame.UnsubscribeObject(this);
        }
    }
    
    public virtual void UpdateMinigame(float _dTime)
    {
    }

    public virtual void UpdateMinigameInProgress(float _dTime)
    {
    }

    /// <summary>
    /// Walks up from the direct parent and binds to the nearest MinigameBase only; objects with
    /// none stay unsubscribed and receive no updates.
    /// </summary>
    private void SubscribeToParentMinigame()
    {
        //SubscriseToParentMinigame is mainly handled at the start from within each child.
        for (Transform parent = transform.parent; parent != null; parent = parent.parent)
        {
            //get the parent's MinigameBase component
            MinigameBase minigameBase = parent.GetComponent<MinigameBase>();

            //if there is a MinigameBase component attached to the parent, subscribe the child MinigameObject to the MinigameBase 
            if (minigameBase)
            {
                // tell this MinigameObject who it's parent is
                SetMinigame(minigameBase);
                //subscribe this gameobject to the MinigameBase
                minigameBase.SubscribeObject(this);
                return;
            }
        }
    }
}
