using UnityEngine;

/// <summary>
/// One pooled copy of an effect in FXMaster, with the parts FXMaster touches each time it emits.
/// </summary>
public class FXPoolObject
{
    public GameObject gameObj;
    public Transform trans;
    public FXTransformFollow fxTransformFollow;

    public FXPoolObject(GameObject _gameObj)
    {
        gameObj = _gameObj;
        trans = _gameObj.transform;
        // Every emit sets the follow target (null for pools that don't follow), so each copy
        // needs one.
        fxTransformFollow = _gameObj.GetComponent<FXTransformFollow>();
        if (!fxTransformFollow)
        {
            fxTransformFollow = _gameObj.AddComponent<FXTransformFollow>();
        }
    }
}
