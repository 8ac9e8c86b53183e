/*
 * Keeps pools of pre-spawned effect objects and replays them on request. In Start, each configured
 * pool is filled with inactive clones parented under this object, and its effect type is mapped to
 * its pool index in a static dictionary. The static EmitFX looks up that index, picks the pool's
 * next object in rotation, places it, sets or clears its follow target and reactivates it. Before
 * Start fills the dictionary, or after OnDestroy clears it, EmitFX returns null.
 */
using UnityEngine;
using System.Collections.Generic;//for dictionary
using Malee;


[System.Serializable]
public class FXPool
{
    public FXTypes fXType;
    public GameObject prefab;
    public int poolSize = 10;

    internal int currentIndex;
    internal FXPoolObject[] objects;
    public bool followsTarget;
}

public class FXMaster : MonoBehaviour
{
    #region Singleton
    private static FXMaster instance = null;
    /// <summary>
    /// Static, so every caller of EmitFX shares the type-to-pool mapping; Add throws if two pools
    /// use the same effect type.
    /// </summary>
    private static Dictionary<FXTypes, int> fxDict = new Dictionary<FXTypes, int>();
    void Start()
    {
        if (instance == null)
            instance = this;
        else
            Debug.LogError("Singleton instance already exists!");
        int lenPools = pools.Length;
        fxDict.Clear();
        for (int i = 0; i < lenPools; i++)
        {
            FXPool poolData;
            MakePool(pools[i], out poolData);
            pools[i] = poolData;
            fxDict.Add(pools[i].fXType, i);
        }
    }
    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
            fxDict.Clear();
        }
    }
    #endregion
    #region Pool Stuff
    [Reorderable]
    [SerializeField]
    FXPoolArray pools;

    void MakePool(FXPool poolIn, out FXPool poolData)
    {
        poolData = poolIn;//pointer,but who cares
        poolData.objects = new FXPoolObject[poolData.poolSize];
        for (int i = 0; i < poolData.objects.Length; i++)
        {
            GameObject pooledObject = (GameObject)GameObject.Instantiate(poolData.prefab);
            poolData.objects[i] = new FXPoolObject(pooledObject);
            // Parenting the clones under the master keeps them together and destroys them along
            // with it.
            poolData.objects[i].trans.SetParent(this.transform);
            poolData.objects[i].gameObj.SetActive(false);
        }
    }
    #endregion
    #region Static Interface
    public static GameObject EmitFX(FXTypes fxType, Vector3 pos, Transform followTarget = null, Quaternion? rot = null)
    {
        int findIndex = -1;
        if (!fxDict.TryGetValue(fxType, out findIndex))
            return null;
        FXPool currentPool = instance.pools[findIndex];
        // The cursor advances before use, so with poolSize 3 the objects go 1, 2, 0, 1, and the
        // oldest effect is recycled.
        currentPool.currentIndex++;
        if (currentPool.currentIndex >= currentPool.objects.Length)
            currentPool.currentIndex = 0;
        int currentObj = currentPool.currentIndex;
        FXPoolObject poolObj = currentPool.objects[currentObj];
        poolObj.trans.position = pos;
        if (rot.HasValue)
            poolObj.trans.rotation = rot.Value;
        if (currentPool.followsTarget)
        {
            poolObj.fxTransformFollow.SetTarget(followTarget);
        }
        else
        {
            poolObj.fxTransformFollow.SetTarget(null);
        }
        poolObj.gameObj.SetActive(false);//restart particles
        poolObj.gameObj.SetActive(true);
        return poolObj.gameObj;
    }
    #endregion
}
