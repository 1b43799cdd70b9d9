/*
 * Anything that can be hit: it exposes its collider, transform and owning aircraft, and it takes
 * damage.
 */
using UnityEngine;

public interface IDamageReceiver
{
    string statisticsGroup { get; }
    IAircraft getAircraft { get; }
    void ReceiveDamage(IWeapon sourceWeapon, object source, float damage);
    Transform getTransform { get;  }
    GameObject getGameObject { get; }
    Collider2D getCollider { get; }
}
