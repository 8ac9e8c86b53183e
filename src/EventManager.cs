/*
 * Empty component: declares no fields, methods or behaviour of its own.
 */
using PlayFab.ClientModels;
using ClockStone;
using UnityEngine;

public class EventManager : MonoBehaviour
{
}
