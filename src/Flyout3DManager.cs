/*
 * Spawns pooled Flyout3D objects, keeps the ones in flight in activeFlyouts, advances them each
 * physics step, and returns them to the pool when they finish. SpawnFlyouts takes one flyout per
 * request from the pool, registers it as active and initialises it; Recycle undoes both steps.
 * Awake must set the pool's transforms before anything is spawned.
 */
using System.Collections.Generic;
using ClockStone;
using UnityEngine;

public class Flyout3DManager : MonoBehaviour
{
    #region Serialized Field Data

    [SerializeField, Header("Flyouts")]
    private Flyout3D[] flyoutPrefabs;

    [SerializeField, Header("Anim Control")]
    private FlyoutData defaultFlyoutInfo;
    [SerializeField, Header("Pooling")]
    private Transform activeTrans;
    [SerializeField]
    private Transform pooledTrans;
    [SerializeField, Header("Audio")]
    private string spawnAudio = "Pickups_CoinsFlyout";

    #endregion
    #region Member Variables

    private ObjectPool<Flyout3D> flyoutPool = new ObjectPool<Flyout3D>();

    private List<Flyout3D> activeFlyouts = new List<Flyout3D>();

    #endregion

    #region Built In Events

    private void Awake()
    {
        flyoutPool.SetAttachTransform(activeTrans);
        flyoutPool.SetPoolTransform(pooledTrans);
    }

    #endregion

    #region Public Methods

    public void SpawnFlyouts(int _numFlyouts, int _flyoutID, Vector3 _position, Transform _collectionTrans, Currency _currency, int _amount, CurrencyManager.CurrencyModifyReasons _reason, Dictionary<string, string> _customData = null, FlyoutData _data = null)
    {
        // Plays once per call, not once per flyout, and still plays when _numFlyouts is zero or
        // less.
        if (!string.IsNullOrEmpty(spawnAudio))
        {
            AudioController.Play(spawnAudio);
        }

        FlyoutData flyoutData = _data != null ? _data : defaultFlyoutInfo;

        for (int i = 0; i < _numFlyouts; i++)
        {
            Flyout3D flyout = GetOrNewFlyout(_flyoutID);
            flyout.Init(flyoutData, _position, _collectionTrans, _currency, _amount, _reason, _customData);
        }
    }

    public void ForceEndAll()
    {
        // Backwards, since Collect recycles the flyout and so shrinks this list.
        for (int i = activeFlyouts.Count - 1; i >= 0; i--)
        {
            activeFlyouts[i].Collect();
        }
    }

    #endregion

    #region Private Methods

    private void FixedUpdate()
    {
        float deltaTime = Time.fixedDeltaTime;

        // l caches the count; a true result from UpdateFlyout is taken to mean the flyout left the
        // list at index i, so i and l both step back to visit the element that moved into that
        // slot.
        for (int i = 0, l = activeFlyouts.Count; i < l; i++)
        {
            if (activeFlyouts[i].UpdateFlyout(deltaTime))
            {
                --i;
                --l;
            }
        }
    }

    private Flyout3D GetOrNewFlyout(int _flyoutID)
    {
        // _flyoutID indexes flyoutPrefabs directly and must be in range.
        Flyout3D flyout = flyoutPool.RetrieveOrCreate(flyoutPrefabs[_flyoutID], true);
        activeFlyouts.Add(flyout);
        return flyout;
    }

    public void Recycle(Flyout3D _flyout)
    {
        activeFlyouts.Remove(_flyout);
        flyoutPool.Recycle(_flyout);
    }

    #endregion


}
