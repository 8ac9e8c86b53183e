using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A currency pickup in the world (on layer 16, where a tap collects it). It pops out of its spawn
/// point, falls back to the spawn height and waits; collecting it hands its amount to the UI
/// flyout, which reports it and credits it when it reaches the currency bar.
/// </summary>
public class Flyout3D : MonoBehaviour
{
    private FlyoutData data;
    private Currency currency;
    private int amount;
    private CurrencyManager.CurrencyModifyReasons reason;
    private Dictionary<string, string> customData;

    private Vector3 velocity;
    private float groundHeight;
    private float age;
    private bool collected;

    /// <summary>
    /// _collectionTrans is the currency bar's target; the UI flyout started by Collect flies to
    /// that bar by itself, so it is not kept.
    /// </summary>
    public void Init(FlyoutData _data, Vector3 _position, Transform _collectionTrans, Currency _currency, int _amount, CurrencyManager.CurrencyModifyReasons _reason, Dictionary<string, string> _customData)
    {
        data = _data;
        currency = _currency;
        amount = _amount;
        reason = _reason;
        customData = _customData;

        transform.position = _position;
        groundHeight = _position.y;
        Vector2 side = Random.insideUnitCircle * data.spreadSpeed;
        velocity = new Vector3(side.x, data.upSpeed, side.y);
        age = 0f;
        collected = false;
    }

    /// <summary>
    /// Moves the flyout on by _deltaTime; true when it collected itself and left the manager's
    /// list.
    /// </summary>
    public bool UpdateFlyout(float _deltaTime)
    {
        age += _deltaTime;
        if (age >= data.lifetime)
        {
            Collect();
            return true;
        }

        if (velocity != Vector3.zero)
        {
            velocity.y -= data.gravity * _deltaTime;
            Vector3 pos = transform.position + velocity * _deltaTime;
            // Landing stops it where it touches the spawn height.
            if (pos.y <= groundHeight && velocity.y < 0f)
            {
                pos.y = groundHeight;
                velocity = Vector3.zero;
            }
            transform.position = pos;
        }
        return false;
    }

    /// <summary>
    /// Hands the amount to the UI flyout and goes back to the pool.
    /// </summary>
    public void Collect()
    {
        if (collected)
        {
            return;
        }
        collected = true;

        // Flyouts carry coins or gems.
        UI_CurrencyFlyoutManager.FlyoutTypes type = currency == Currency.Gems ? UI_CurrencyFlyoutManager.FlyoutTypes.Gems : UI_CurrencyFlyoutManager.FlyoutTypes.Coins;
        UIMaster.CurrencyFlyoutManager.StartFlyoutFromWorldPos(type, transform, 1, amount, reason, 0f, customData);

        GameMaster.Flyout3DManager.Recycle(this);
    }
}
