/*
 * Loads Unity assets from Resources folders into three static caches, one each for sprites,
 * CharacterArt and PlacementItem, shared across the whole process. The path-based getters go
 * through LoadData. Icon requests try ThumbnailGenerator first. ClearLoadCache empties all three
 * caches, then lets Unity unload unreferenced assets.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResourceManager {

    // just generic load functions, EZPZ
    #region Load Dict Helpers
    static Dictionary<int, Sprite> iconCache = new Dictionary<int, Sprite>();
    static Dictionary<int, CharacterArt> characterArtCache = new Dictionary<int, CharacterArt>();
    static Dictionary<int, PlacementItem> placementItemCache = new Dictionary<int, PlacementItem>();

    /// <summary>
    /// The cache key is the path's GetHashCode, not the path itself. On a miss it calls
    /// Resources.Load, and if that returns null it throws a UnityException instead of returning
    /// null. With _cache false the asset is returned but not stored, so the next call loads it
    /// again.
    /// </summary>
    private static T LoadData<T>(string _iconPath, Dictionary<int, T> dictionary, bool _cache = true) where T : Object
    {
        int hash = _iconPath.GetHashCode();
        if (dictionary.ContainsKey(hash))
        {
            return dictionary[hash];
        }
        else
        {
            T loadedData = Resources.Load<T>(_iconPath);
            if (loadedData == null)
            {
                throw new UnityException(string.Format("Failed to load data in the Resource Manager: {0}", _iconPath));
            }
            if (_cache)
            {
                dictionary.Add(hash, loadedData);
            }

            return loadedData;
        }
    }
    #endregion

    /****************************
    New Loading Methods
    ****************************/

    // Icon Texture Loading
    public static Texture2D GetIconTexture(string _guid, int _level = -1)
    {
        // Delegates fully to ThumbnailGenerator, with no caching here.
        return ThumbnailGenerator.GetThumbnailTexture(_guid, _level);
    }

    // CharacterArt Loading
    public static CharacterArt GetCharacterArt(string _path, bool _cache = true)
    {
        return LoadData<CharacterArt>(_path, characterArtCache, _cache);
    }

    // PlacementItem Loading
    public static PlacementItem GetPlacementItem(string _path, bool _cache = true)
    {
        return LoadData<PlacementItem>(_path, placementItemCache, _cache);
    }

    /// <summary>
    /// Should be used for fetching sprites from PlayFab catalog keys/guids
    /// </summary>
    public static Sprite GetIconSprite(string _guidOrPath, int _level = -1)
    {
        Sprite spr = ThumbnailGenerator.GetThumbnailSprite(_guidOrPath, _level);
        // Unity's bool conversion is false for a null or destroyed object, so either falls through
        // to the Resources path.
        if (spr)
        {
            return spr;
        }

        // A level of -1 keeps the path as given; otherwise the level is appended, so "icons/egg"
        // at level 2 becomes "icons/egg_2".
        string tempPath = _level == -1 ? _guidOrPath : _guidOrPath + "_" + _level;
        return LoadData<Sprite>(tempPath, iconCache, true);
    }

    /****************************
    END New Loading Methods
    ****************************/

    public static void ClearLoadCache()
    {
        placementItemCache.Clear();
        iconCache.Clear();
        characterArtCache.Clear();

        // Runs after the caches are cleared, so the assets they held are no longer referenced from
        // here.
        Resources.UnloadUnusedAssets();
    }
}
