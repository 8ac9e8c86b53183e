/*
 * On Awake, only logs an error naming this object's full transform path and asking for the
 * component to be removed.
 */
using UnityEngine;

public class PlacementColliderIndoor : MonoBehaviour {
    private void Awake()
    {
        Debug.LogError(string.Format(
            "\'{0}\': Obsolete PlacementColliderIndoor component no longer used, please remove!\n{1}", 
            MeldaRia.Transforms.GetFullName(transform), 
            "Only a BoxCollider on the root object is now required."));
    }
}
