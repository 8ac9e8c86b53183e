/*
 * Declares SocialManager as a MonoBehaviour with no members.
 */
using PlayFab.ClientModels;
using UnityEngine;
using PlayFab;
using Newtonsoft.Json;

public class SocialManager : MonoBehaviour
{
}
