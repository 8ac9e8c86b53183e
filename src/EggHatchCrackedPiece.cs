/*
 * Tags a collider-bearing object with a MinigameHatching colour channel.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class EggHatchCrackedPiece : MonoBehaviour
{
    public MinigameHatching.ColorChannels colorChannel;

}
