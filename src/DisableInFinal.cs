/*
 * Deactivates its own GameObject whenever it is enabled, so it never stays active.
 */
using UnityEngine;

public class DisableInFinal : MonoBehaviour
{
    void OnEnable()
    {
        this.gameObject.SetActive(false);
    }
}
