/*
 * Shows one currency's balance in a sibling Text. Awake subscribes for change callbacks, OnEnable
 * pulls the current count, and OnDestroy unsubscribes so the static listener table keeps no
 * destroyed components.
 */
using UnityEngine;
using UnityEngine.UI;

public class CurrencyText : MonoBehaviour
{
    [SerializeField] protected Currency type;

    protected Text myText;

    void Awake()
    {
        myText = GetComponent<Text>();

        CurrencyManager.AddEvent(type, CurrencyChangeCallback);
    }

    private void OnDestroy()
    {
        CurrencyManager.RemoveEvent(type, CurrencyChangeCallback);
    }

    void OnEnable()
    {
        CurrencyChangeCallback(CurrencyManager.GetItemCount(type));
    }

    protected virtual void CurrencyChangeCallback(int newAmount)
    {
        myText.text = newAmount.ToString();
    }
}
