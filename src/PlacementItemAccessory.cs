/*
 * Accessory item that attaches to a character: SetOwningCharacter stores the character art and
 * rebinds each skinned mesh in the accessory to the character's own bones. Its default flags keep
 * it unregistered and transient.
 */
using UnityEngine;

public class PlacementItemAccessory : PlacementItem
{
    protected CharacterArt characterArt;

    public virtual void SetOwningCharacter(BodyTypes _bodyType, CharacterArt _characterArt)
    {
        characterArt = _characterArt;
        RemapBones();
    }

    protected override ItemFlags GetDefaultFlags()
    {
        // Adds Transient, NonRegistered and ManualPlacementCount (value 7), so FinishSpawning does
        // not mark it as Placed.
        return base.GetDefaultFlags() | ItemFlags.NonRegistered | ItemFlags.Transient | ItemFlags.ManualPlacementCount;
    }

    protected override void SetPosition(RaycastHit _hitData)
    {
        transform.position = _hitData.point;
    }

    /// <summary>
    /// get the accessory renderer (SkinnedMeshRenderer) so that we can override the bone transforms on it
    /// </summary>
    private void RemapBones()
    {
        SkinnedMeshRenderer[] myRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
        characterArt.RegisterAllBones();
        foreach (SkinnedMeshRenderer sRend in myRenderers)
        {
            int n = sRend.bones.Length;
            Transform[] newBones = new Transform[n];
            for (int i = 0; i < n; ++i)
            {
                // Matches bones by name, so accessory bone names must exist on the character.
                newBones[i] = characterArt.AllBones[sRend.bones[i].name];
            }
            sRend.bones = newBones;
            sRend.rootBone = characterArt.AllBones[sRend.rootBone.name];
        }
    }
}
