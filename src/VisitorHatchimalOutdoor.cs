using UnityEngine;

/// <summary>
/// A visitor roaming the unlocked plots of one landscape, wearing the art of a character item.
/// </summary>
public class VisitorHatchimalOutdoor : VisitorHatchimal
{
    /// <summary>
    /// The visitor must already sit on the landscape (its parent) at its start point.
    /// </summary>
    public void Init(ItemData _itemData, Landscape _landscape)
    {
        CharacterArt art = ResourceManager.GetCharacterArt(_itemData.PlacementData.ItemObjectResource + "_LOD_A", true);
        characterArt = Instantiate(art);
        characterArt.transform.ParentAndResetTransform(transform);

        CharacterRoamOutdoor roamer = GetComponent<CharacterRoamOutdoor>();
        // Visitors have no home, so they pick new cells around wherever they are at every wait.
        roamer.Init(characterArt, transform.position, _landscape, true);
        characterRoam = roamer;
    }
}
