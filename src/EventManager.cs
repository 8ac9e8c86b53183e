using PlayFab.ClientModels;
using PlayFab.Events;
using ClockStone;
using UnityEngine;

/// <summary>
/// Intentionally empty component.
/// </summary>
public class EventManager : MonoBehaviour
{
}
