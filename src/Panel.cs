using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// One screen of the UI, shown and hidden by PanelManager. Hiding plays a transition of
/// transitionTime real seconds (nothing is drawn; the panel simply stays on for that long) unless
/// it is instant. When the panel is finally off, onTransitionOff and then disableCallback fire.
/// </summary>
public class Panel : MonoBehaviour
{
    public PanelID id = PanelID.None;

    [SerializeField] private float transitionTime = 0.25f;

    /// <summary>Fires when the panel has finished turning off.</summary>
    public UnityEvent onTransitionOff = new UnityEvent();

    /// <summary>Fires after onTransitionOff, for code listeners such as UI_PanelQueue.</summary>
    public Action disableCallback;

    private Coroutine transitionOff;

    /// <summary>
    /// On, and not on its way off.
    /// </summary>
    public bool IsEnabled
    {
        get { return gameObject.activeSelf && transitionOff == null; }
    }

    public void EnablePanel()
    {
        if (transitionOff != null)
        {
            StopCoroutine(transitionOff);
            transitionOff = null;
        }
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Starts the transition off; a panel already off or on its way off is left alone.
    /// </summary>
    public void DisablePanel()
    {
        if (!IsEnabled)
        {
            return;
        }
        if (transitionTime <= 0f)
        {
            TurnOff();
            return;
        }
        transitionOff = StartCoroutine(TransitionOff());
    }

    /// <summary>
    /// Turns the panel off now, cutting short a transition that is playing.
    /// </summary>
    public void DisablePanelInstant()
    {
        if (transitionOff != null)
        {
            StopCoroutine(transitionOff);
            transitionOff = null;
        }
        if (gameObject.activeSelf)
        {
            TurnOff();
        }
    }

    private IEnumerator TransitionOff()
    {
        yield return new WaitForSecondsRealtime(transitionTime);
        transitionOff = null;
        TurnOff();
    }

    private void TurnOff()
    {
        gameObject.SetActive(false);
        onTransitionOff.Invoke();
        disableCallback?.Invoke();
    }
}
