using UnityEngine;

/// <summary>
/// Destroys its object once its particles have played out.
/// </summary>
public class ParticlesAutoDestroyer : MonoBehaviour
{
    private ParticleSystem _particles;

    private void Start()
    {
        _particles = GetComponent<ParticleSystem>();
    }

    private void Update()
    {
        if (_particles == null || !_particles.IsAlive(true))
        {
            Destroy(gameObject);
        }
    }
}
