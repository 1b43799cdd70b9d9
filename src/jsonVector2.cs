/*
 * Serializable x/y pair that stands in for Vector2 in JSON data. It can be built from floats, a
 * Vector2 or a Vector3.
 */
using UnityEngine;

[System.Serializable]
public class jsonVector2 {
    public float x;
    public float y;

    public jsonVector2() {
    }

    public jsonVector2(float xParam, float yParam) {
        x = xParam;
        y = yParam;
    }

    public jsonVector2(Vector2 position) {
        x = position.x;
        y = position.y;
    }

    /// <summary>
    /// Only x and y are kept, and z is dropped.
    /// </summary>
    public jsonVector2(Vector3 position) {
        x = position.x;
        y = position.y;
    }
}
