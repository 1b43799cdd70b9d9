using UnityEngine;

/// <summary>
/// Spline prefab whose children, in sibling order, are the spline's points. The spawner copies it
/// with a random tilt (and a mirror when flipping is allowed) and builds an interpolator from the
/// copy's points.
/// </summary>
public class SplineHolder : MonoBehaviour
{
    /// <summary>
    /// Whether the spawner may mirror the path about the Y axis.
    /// </summary>
    public bool allowFlip;

    /// <summary>
    /// Largest random tilt in degrees, either way, that the spawner gives the path.
    /// </summary>
    public float MaxRotation;

    [SerializeField]
    private eEndPointsMode _endPointsMode;
    [SerializeField]
    private eWrapMode _wrapMode;

    /// <summary>
    /// The point transforms: the direct children in sibling order.
    /// </summary>
    public Transform[] GetTransforms()
    {
        var transforms = new Transform[transform.childCount];
        for (int i = 0; i < transforms.Length; i++)
        {
            transforms[i] = transform.GetChild(i);
        }
        return transforms;
    }

    /// <summary>
    /// Rebuilds interpolator from the world positions of transforms, which may belong to another
    /// holder such as a rotated copy, with this holder's end points and wrap modes. The positions
    /// are copied, so the transforms can be destroyed afterwards.
    /// </summary>
    public void SetupSplineInterpolator(SplineInterpolator interpolator, Transform[] transforms)
    {
        var points = new Vector3[transforms.Length];
        for (int i = 0; i < points.Length; i++)
        {
            points[i] = transforms[i].position;
        }
        interpolator.Setup(points, _endPointsMode, _wrapMode);
    }
}
