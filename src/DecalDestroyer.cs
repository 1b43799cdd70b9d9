using UnityEngine;

/// <summary>
/// Destroys its object lifeTime seconds after it starts.
/// </summary>
public class DecalDestroyer : MonoBehaviour
{
    public float lifeTime = 1f;

    private void Start()
    {
        Destroy(gameObject, lifeTime);
    }
}
