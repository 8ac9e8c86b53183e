using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// A button that plays a press animation before acting: the game listens to onAnimFinish, which
/// fires once the press has played out. Nothing is animated here, so it fires right after a tap
/// (onClick) on an interactable button.
/// </summary>
public class SuperButton : Button
{
    public UnityEvent onAnimFinish = new UnityEvent();

    private void Awake()
    {
        onClick.AddListener(OnTapped);
    }

    private void OnTapped()
    {
        if (interactable)
        {
            onAnimFinish.Invoke();
        }
    }
}
