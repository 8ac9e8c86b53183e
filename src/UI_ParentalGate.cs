/*
 * Asks for a four-digit birth year on a keypad before letting an action run. Show stores the
 * callback and opens the panel, and OnEnable clears the entry. Each digit fills the next label,
 * and the fourth digit triggers the age check. An age of 13 to 99 runs and clears the callback and
 * closes the panel. Any other year clears the entry and locks the keypad until the wobble
 * animation calls OnWobbleComplete.
 */
using UnityEngine;
using System;

public class UI_ParentalGate : MonoBehaviour
{
  [Header("Hierarchy - General")]
  [SerializeField] Animator anim = null;
  [SerializeField] SuperButton closeButton = null;

  [Header("Display")]
  [SerializeField] UILocLabelBase[] digitLabels = null;

  [Header("Keypad")]
  [SerializeField] CanvasGroup keypadCanvasGroup = null;
  [SerializeField] SuperButton backspaceButton = null;

  private int[] digitsEntered = new int[4];
  private int nextDigitIndex;
  private Action successCallback;

  //PUBLIC METHODS
  public void Show(Action _successCallback = null)
  {
    successCallback = _successCallback;
    PanelManager.Instance.EnableScreenInstant(PanelID.ParentalGate);
  }

  //PRIVATE METHODS
  void OnEnable()
  {
    ResetEntry();
    SetInteractable(true);
  }

  void ResetEntry()
  {
    for (int i = 0; i < digitLabels.Length; i++)
    {
      digitLabels[i].SetTextDirectly("_");
    }
    nextDigitIndex = 0;
    backspaceButton.interactable = false;
  }

  void SetInteractable(bool _enabled)
  {
    keypadCanvasGroup.interactable = _enabled;
    keypadCanvasGroup.alpha = _enabled ? 1f : 0.5f;
    closeButton.interactable = _enabled;
  }

  //CALLBACKS
  public void OnDigitButtonPressed(int _digit)
  {
    if (nextDigitIndex >= digitLabels.Length)
    {
      return;
    }

    EnterDigit(_digit, digitLabels[nextDigitIndex], nextDigitIndex);
    backspaceButton.interactable = true;

    if (++nextDigitIndex == 4)
    {
      CheckEnteredYear();
    }
  }

  void EnterDigit(int _digit, UILocLabelBase _digitLabel, int _index)
  {
    digitsEntered[_index] = _digit;
    _digitLabel.SetTextDirectly(_digit.ToString());
  }

  void CheckEnteredYear()
  {
    // Digits combine by place value: presses 1, 2, 3, 4 give 1234.
    int year = digitsEntered[0] * 1000
      + digitsEntered[1] * 100
      + digitsEntered[2] * 10
      + digitsEntered[3];

    int age = DateTime.Now.Year - year;

    // The lower bound is inclusive and the upper exclusive, so ages 13 through 99 pass.
    if (age >= 13 && age < 100)
    {
      successCallback?.Invoke();
      successCallback = null;
      PanelManager.Instance.DisableScreen(PanelID.ParentalGate);
    }
    else
    {
      ResetEntry();
      // Close is locked as well, so the panel cannot be dismissed while the wobble plays.
      SetInteractable(false);
      anim.Play("Wobble");
    }
  }

  public void OnWobbleComplete()
  {
    SetInteractable(true);
  }

  public void OnBackspacePressed()
  {
    // Backspace is interactable only once a digit is entered, which keeps this index from going
    // below zero. The stored digit is left in place and overwritten by the next press.
    nextDigitIndex--;
    digitLabels[nextDigitIndex].SetTextDirectly("_");
    backspaceButton.interactable = nextDigitIndex > 0;
  }

  public void OnClosePressed()
  {
    successCallback = null;
    PanelManager.Instance.DisableScreen(PanelID.ParentalGate);
  }
}
