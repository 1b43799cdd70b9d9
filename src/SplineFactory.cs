/*
 * Holds spline prefabs and clones the one whose name matches exactly. When none matches it logs an
 * error and returns null.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SplineFactory : MonoBehaviour {

    [SerializeField]
    private List<SplineHolder> _splines;

    public static SplineFactory instance { get; private set; }

    void Awake() {
        instance = this;
    }

    public SplineHolder CreateSplineHolder(string spline) {
        SplineHolder prefab = _splines.FirstOrDefault(x => x.name == spline);
        if (prefab != null) {
            return Instantiate(prefab);
        }

        Debug.LogError("Spline not found: " + spline);
        return null;
    }

}
