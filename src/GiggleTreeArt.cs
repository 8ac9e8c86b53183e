/*
 * On Start, spawns the assigned particle prefab as a child of pfxNode.
 */
using UnityEngine;

public class GiggleTreeArt : MonoBehaviour
{
    [SerializeField]
    private GameObject pfxPrefab;
    [SerializeField]
    private Transform pfxNode;

    private void Start()
    {
        Instantiate(pfxPrefab, pfxNode);
    }
}
