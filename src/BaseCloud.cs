/*
 * Area cloud that keeps applying a set of upgrades to every "Enemy" object inside its circle
 * collider, then fades out and destroys itself. Init supplies the upgrades and must run before
 * Deploy or any collision, because both use the lists it creates. Deploy sizes the collider, shows
 * the visual that matches the weapon's radius upgrade count, applies the upgrades once to the
 * passed targets and starts the timer. Collision events maintain the target list, and FixedUpdate
 * reapplies the upgrades on each physics step and runs the fade.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class BaseCloud : MonoBehaviour
{

    List<Upgrade> _upgradesToApply;

    List<IDamageReceiver> _targets;
    float livingTime;

    [SerializeField] CircleCollider2D _collider;

    [SerializeField] List<GameObject> _gameObjects;

    string _disableTrigger = "off";

    bool _disabled;
    int _cloudLevel;

    public void Init(List<Upgrade> upgrades)
    {
        _upgradesToApply = upgrades;
        _targets = new List<IDamageReceiver>();
    }

    public void Deploy(List<IDamageReceiver> targets, IWeapon weapon)
    {
        // Counts upgrades that touch DamageRadius at all; e.g. two such upgrades show the third
        // entry of _gameObjects, so the list needs one entry per possible level.
        _cloudLevel = weapon.getUpgradeController().upgrades.Count(x => x.ModificatorList.Count(y => y.Property == ModStats.DamageRadius) != 0);

        _gameObjects[_cloudLevel].SetActive(true);
        float radius = weapon.getDamageRadius();
        float duration = weapon.getDuration();

        _collider.radius = radius;

        IAircraft aircraft;
        foreach (var targ in targets)
        {
            aircraft = targ.getAircraft;
            if (aircraft != null)
            {
                foreach (var upgrade in _upgradesToApply)
                {
                    aircraft.upgradeController.AddUpgrade(upgrade, aircraft);
                }
            }
        }

        livingTime = duration;
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.tag != "Enemy")
        {
            return;
        }

        var target = collision.gameObject.GetComponent<IDamageReceiver>();

        if (target != null)
        {
            if (!_targets.Contains(target))
            {
                _targets.Add(target);
                // Upgrades are applied only on first entry; repeated enter events for an object
                // already listed add nothing.
                foreach (var upgrade in _upgradesToApply)
                {
                    if (target.getAircraft != null)
                    {
                        target.getAircraft.upgradeController.AddUpgrade(upgrade, target.getAircraft);
                    }
                }
            }
        }
    }

    void OnCollisionExit2D(Collision2D collision)
    {
        if (collision.gameObject.tag != "Enemy")
        {
            return;
        }

        var target = collision.gameObject.GetComponent<IDamageReceiver>();

        if (target != null)
        {
            _targets.Remove(target);
        } else
        {
            Debug.LogError("check this!");
        }
    }

    void FixedUpdate()
    {
        if (Game.pause) {
            return;
        }

        // Example with duration 5: the count runs down to 1 in about 4 s, then the "off" trigger
        // fires once and the cloud lasts until -2, about 3 s more, before it is destroyed.
        if (livingTime > 1)
        {
            livingTime -= Time.fixedDeltaTime;
        }
        else
        {
            if (livingTime > -2)
            {
                livingTime -= Time.fixedDeltaTime;
                if (!_disabled)
                {
                    _gameObjects[_cloudLevel].GetComponentInChildren<Animator>().SetTrigger(_disableTrigger);
                    _disabled = true;
                }
            }
            else
            {
                Destroy(gameObject);
            }
            _disabled = true;
        }

        foreach (var targ in _targets)
        {
            foreach (var upgrade in _upgradesToApply)
            {
                if (targ != null && targ.getAircraft != null)
                {
                    targ.getAircraft.upgradeController.AddUpgrade(upgrade, targ.getAircraft);
                }
            }

        }
    }

}
