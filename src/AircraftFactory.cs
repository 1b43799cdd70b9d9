/*
 * Keeps the aircraft prefabs and makes named copies of them on request. Awake publishes the
 * factory through the static instance and starts a coroutine. The coroutine waits until
 * EnemiesConfig has loaded, then runs every prefab once through its death path far off-screen, and
 * destroys those copies two seconds later. CreateAircraft looks up a prefab by its exact name.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AircraftFactory : MonoBehaviour {
	[SerializeField]
	private List<BaseAircraft> _aircrafts;

	public static AircraftFactory instance { get; private set; }
	
	void Awake() {
		instance = this;
		StartCoroutine(preloadJets());
	}

    /// <summary>
    /// The wait loop yields one frame at a time until EnemiesConfig.instance is set, so the copies
    /// below are only made once enemy config data exists.
    /// </summary>
    IEnumerator preloadJets() {
        while (EnemiesConfig.instance == null) {
            yield return null;
        }
        List<BaseAircraft> aircrafts = new List<BaseAircraft>();
        foreach (var item in _aircrafts) {
            var instance = Instantiate(item);
            // Vector3.left * 1000 puts the copy at x = -1000, out of view.
            instance.transform.position = Vector3.left * 1000;
            // Infinite damage drives each copy straight into its death handling.
            instance.getAircraft.ReceiveDamage(null, null, float.PositiveInfinity);
            // With int arguments Random.Range excludes the upper bound, so the trigger is "ded1",
            // "ded2" or "ded3".
            string trigger = "ded" + Random.Range(1, 4);
            if (instance.animator != null) {
                instance.animator.SetTrigger(trigger);
            }
            aircrafts.Add(instance);
        }
        yield return new WaitForSeconds(2f);
        foreach (var a in aircrafts) {
            Destroy(a.getGameObject);
        }
    }
	
	/// <summary>
	/// Returns null and logs an error when no prefab has that exact name. The copy is renamed to
	/// aircraftId, because Unity appends "(Clone)" to instantiated names.
	/// </summary>
	public IAircraft CreateAircraft(string aircraftId) {
		var prefab = _aircrafts.FirstOrDefault(x => x.name == aircraftId);
		if (prefab != null) {
			var instance = Instantiate(prefab);
			instance.name = aircraftId;
			return instance;
		}
		
		Debug.LogError("Aircraft not found: " + aircraftId);
		return null;
	}

    [ContextMenu("sort")]
    void Sort() {
        // Editor context-menu action that drops empty list slots and orders prefabs by name.
        _aircrafts = _aircrafts.Where(x => x != null).OrderBy(x=>x.name).ToList();
    }
}
