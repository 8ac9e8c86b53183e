/*
 * Turns a row of child Toggles into a multi-select filter whose Value is a bitmask: toggle i maps
 * to bit i + unusedBits. Setting Value pushes the bits out to the toggles, and each toggle change
 * rebuilds value from all toggles.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UI_FilterMultiOption : MonoBehaviour
{

    [ColouredHeaderAttribute("~~~~~ Options ~~~~~~", 100, 255, 100)]
    [SerializeField] private int defaultValue = 0;

    private int value;
    public int Value
    {
        get
        {
            return value;
        }
        set
        {
            this.value = value;
            RefreshTogglesToMatch();
        }
    }

    /// <summary>
    /// Shifts the bits. With unusedBits set to 2, the first toggle is bit 2, worth 4.
    /// </summary>
    [SerializeField]
    private int unusedBits;

    [SerializeField]
    private string[] options;

    [SerializeField]
    private GameObject togglePrefab;

    [SerializeField]
    private Transform optionsRoot;
    Toggle[] toggles;

    private void Awake()
    {
        // The child order of the toggles fixes their bits. The default is applied before the
        // listeners are added, so that first refresh does not call UpdateValue.
        toggles = GetComponentsInChildren<Toggle>();
        ResetToDefault();

        foreach (var toggle in toggles)
        {
            toggle.onValueChanged.AddListener(OnValueChanged);
        }
    }

    public void ResetToDefault()
    {
        Value = defaultValue;
    }

    private void OnValidate()
    {
        toggles = GetComponentsInChildren<Toggle>();
        value = defaultValue;
        RefreshTogglesToMatch();
    }

    public void RefreshTogglesToMatch()
    {
        for (int i = 0; i < toggles.Length; i++)
        {
            toggles[i].isOn = ((value & (1 << (i + unusedBits))) == 0) ? false : true;
        }
    }

    public void UpdateValue()
    {
        // Starts with all bits set and clears only the bits of toggles that are off. With
        // unusedBits 0 and two toggles where only the first is on, value becomes -3.
        value = -1;
        for (int i = 0; i < toggles.Length; i++)
        {
            if (toggles[i].isOn)
            {
                value |= (1 << (i + unusedBits));
            }
            else
            {
                value &= ~(1 << (i + unusedBits));
            }
        }
    }

    private void OnValueChanged(bool _newValue)
    {
        UpdateValue();
    }

}
