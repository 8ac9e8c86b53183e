/*
 * Inspector asset holding XP gain rates and per-scene settings; Init indexes the scene entries by
 * scene into a static dictionary that GetSceneInfo reads.
 */
using System.Collections.Generic;
using ClockStone;
using UnityEngine;

[CreateAssetMenu(fileName = "GlobalSettings", menuName = "VelteNor/GlobalSettings", order = 1)]
public class GlobalSettings : ScriptableObject, IDatabase
{
    #region SerializedFields

    [Header("Scene Info")]
    [SerializeField]
    SceneInfo[] SceneData;

    [Header("XPGain")]
    public float XPPerCoinCollect = 1.0f;
    public float XPPerPurchaseCost = 0.25f;
    public float XPPerUpgradeCost = 0.25f;

    #endregion

    #region Static Member Variables

    /// <summary>
    /// Static, so it is shared by every GlobalSettings instance and outlives any one asset.
    /// </summary>
    static Dictionary<SceneHandlingManager.Scenes, SceneInfo> sceneInfo = new Dictionary<SceneHandlingManager.Scenes, SceneInfo>();

    #endregion

    public void Init()
    {
        // Cleared first so a repeated Init rebuilds the table instead of meeting its own earlier
        // entries as duplicates.
        sceneInfo.Clear();
        foreach (SceneInfo info in SceneData)
        {
            if (sceneInfo.ContainsKey(info.Scene))
            {
                // Two entries for the same scene abort Init, leaving the entries added before it
                // in place.
                throw new UnityException(string.Format("Scene Info {0} already exists in scene info list", info.Scene.ToString()));
            }
            sceneInfo.Add(info.Scene, info);
        }
    }

    public void Deinit()
    {

    }

    [System.Serializable]
    public class MiscData
    {
        public float UpgradeSpeedUpCostMult = 1.0f;
    }

    [System.Serializable]
    public class SceneInfo
    {
        public SceneHandlingManager.Scenes Scene;
        public float CharacterOutlineGlobal;
    }

    /// <summary>
    /// Returns null for a scene with no entry or before Init has run.
    /// </summary>
    public SceneInfo GetSceneInfo(SceneHandlingManager.Scenes _scene)
    {
        return sceneInfo.ContainsKey(_scene) ? sceneInfo[_scene] : null;
    }
}
