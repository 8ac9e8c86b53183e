/*
 * Loads the game's ScriptableObject databases from Resources paths set in the inspector, creates a
 * new ItemDatabase, and exposes each one through static properties that go via
 * GameMaster.DataLoader. CreateDatabases must run before Init, since Init calls into the loaded
 * assets. OnDestroy calls Deinit on the same four databases that Init sets up. A path that
 * Resources.Load cannot find leaves its field null.
 */
using ClockStone;
using UnityEngine;

public class DataLoader : MonoBehaviour
{
    #region Serialized Field Data

    [SerializeField]
    private string audioDatabaseResource = "Databases/AudioDatabase";
    [SerializeField]
    private string characterDatabaseResource = "Databases/CharacterDatabase";
    [SerializeField]
    private string globalSettingsResource = "Databases/GlobalSettings";
    [SerializeField]
    private string globalResourcesResource = "Databases/GlobalResources";
    [SerializeField]
    private string fruitCatchingKits = "Databases/FruitCatchingKits";
    [SerializeField]
    private string coreLoopResource = "Databases/CoreLoopDatabase";
    #endregion

    #region Member Variables

    private AudioDatabase audioDatabase;
    private ItemDatabase itemDatabase;
    private CharacterDatabase characterDatabase;
    private GlobalSettings globalSettings;
    private GlobalResourcesDatabase globalResources;
    private FruitCatchingKitList fruitCatchingKitList;
    private CoreLoopDatabase coreLoopDatabase;

    #endregion

    #region Properties

    /// <summary>
    /// Each static property reads the instance held by GameMaster, so it returns null until
    /// CreateDatabases has run on that instance.
    /// </summary>
    public static AudioDatabase AudioDatabase => GameMaster.DataLoader.audioDatabase;
    public static ItemDatabase ItemDatabase => GameMaster.DataLoader.itemDatabase;
    public static CharacterDatabase CharacterDatabase => GameMaster.DataLoader.characterDatabase;
    public static GlobalSettings GlobalSettings => GameMaster.DataLoader.globalSettings;
    public static GlobalResourcesDatabase GlobalResources => GameMaster.DataLoader.globalResources;
    public static FruitCatchingKitList FruitCatchingKitList => GameMaster.DataLoader.fruitCatchingKitList;
    public static CoreLoopDatabase CoreLoop => GameMaster.DataLoader.coreLoopDatabase;

    #endregion

    #region Methods

    public void CreateDatabases()
    {
        audioDatabase = Resources.Load<AudioDatabase>(audioDatabaseResource);
        characterDatabase = Resources.Load<CharacterDatabase>(characterDatabaseResource);
        globalSettings = Resources.Load<GlobalSettings>(globalSettingsResource);
        globalResources = Resources.Load<GlobalResourcesDatabase>(globalResourcesResource);
        fruitCatchingKitList = Resources.Load<FruitCatchingKitList>(fruitCatchingKits);
        coreLoopDatabase = Resources.Load<CoreLoopDatabase>(coreLoopResource);
        // Built in code rather than loaded, unlike the other databases.
        itemDatabase = new ItemDatabase();
    }

    /// <summary>
    /// Only audio, character, global settings and global resources are initialised here; the
    /// fruit-catching kits, core loop and item databases get no Init call.
    /// </summary>
    public void Init()
    {
        audioDatabase.Init();
        characterDatabase.Init();
        globalSettings.Init();
        globalResources.Init();
    }

    private void OnDestroy()
    {
        // Skips teardown when GameMaster is gone; the null-conditional calls below cover databases
        // that were never loaded.
        if (GameMaster.instance == null)
            return;

        audioDatabase?.Deinit();
        characterDatabase?.Deinit();
        globalSettings?.Deinit();
        globalResources?.Deinit();
    }

    #endregion

    #region Static Methods

    public static ItemData GetItemData(int _itemID)
    {
        return ItemDatabase.GetItemDefault(_itemID);
    }

    public static CharacterRoam.RoamData GetRoamData()
    {
        return CharacterDatabase.GetRoamData();
    }

    #endregion
}
