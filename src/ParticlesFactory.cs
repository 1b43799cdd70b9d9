/*
 * Holds particle prefabs and clones them by name. On Awake it also places one copy of each prefab
 * at x = -1000 with a DecalDestroyer whose lifeTime is 3 seconds.
 */
using UnityEngine;
using System.Linq;

public class ParticlesFactory : MonoBehaviour {
    [SerializeField]
    private GameObject[] _particlePrefabs;

    public static ParticlesFactory instance { get; private set; }

    void Awake() {
        instance = this;
        foreach (var item in _particlePrefabs) {
            GameObject warmUpCopy = Instantiate(item);
            warmUpCopy.transform.position = Vector3.left * 1000;
            DecalDestroyer destroyer = warmUpCopy.AddComponent<DecalDestroyer>();
            destroyer.lifeTime = 3f;
        }
    }

    /// <summary>
    /// Static, but it reads instance, so it works only after Awake has run. The name must match the
    /// prefab name exactly.
    /// </summary>
    public static GameObject CreateParticles(string name) {
        GameObject prefab = instance._particlePrefabs.FirstOrDefault(x => x.name == name);
        if (prefab != null) {
            return Instantiate(prefab);
        }

        Debug.LogError("Particles not found: " + name);
        return null;
    }

}
