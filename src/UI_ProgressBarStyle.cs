/*
 * Exposes a progress bar's slider and, through OnFinished, reveals a finished-state object that
 * nothing here hides again.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UI_ProgressBarStyle : MonoBehaviour
{
    [SerializeField]
    Slider slider;
    [SerializeField]
    GameObject finishedRoot;

    public Slider Slider
    {
        get { return slider; }
    }

    public void OnFinished()
    {
        finishedRoot.SetActive(true);
    }
}
