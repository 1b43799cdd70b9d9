/*
 * Controls a timed circular zone: Init sets duration and radius, sizes the CircleCollider2D and
 * the particle systems, and starts three countdowns that Update runs down while Game.pause is
 * false. At duration minus 0.6 s the particles stop looping, at duration the collider is disabled,
 * and 1.1 s after duration the object is destroyed.
 */
using UnityEngine;

public class SlowZoneDrive : MonoBehaviour {

    public float duration = 2f;

    public float radiusZone = 4f;

    bool isPrtChildrenOff = false;
    bool isColliderOff = false;

    float livingTime;
    float prtChildrenTime;
    float colliderDisableTime;

    ParticleSystem[] particlesChild;

    [SerializeField]
    ParticleSystem[] prtChanged;

    /// <summary>
    /// Expects at least seven entries in prtChanged, each sized from the radius, e.g. radius 4
    /// gives the first a width multiplier of 8.8 and the last a shape radius of about 1.33.
    /// </summary>
    void SetPrt()
    {
        gameObject.GetComponent<CircleCollider2D>().radius = (radiusZone);
        // Particle module structs write through to their system, so assigning to these local
        // copies changes the particles.
        var size0 = prtChanged[0].sizeOverLifetime;
        size0.xMultiplier = radiusZone *2f +0.8f;
        var size1 = prtChanged[1].sizeOverLifetime;
        size1.xMultiplier = radiusZone *1.9f;
        var size2 = prtChanged[2].sizeOverLifetime;
        size2.xMultiplier = radiusZone * 1.5f;
        var shape3 = prtChanged[3].shape;
        var size3 = prtChanged[3].sizeOverLifetime;
        shape3.radius = radiusZone /2f;
        size3.xMultiplier = radiusZone /2f;
        var shape4 = prtChanged[4].shape;
        shape4.radius = radiusZone / 1.5f;
        var shape5 = prtChanged[5].shape;
        shape5.radius = radiusZone / 3f;
        var shape6 = prtChanged[6].shape;
        shape6.radius = radiusZone /3f;
    }

    /// <summary>
    /// Without this call all three timers are zero, and the first unpaused Update turns off
    /// looping, disables the collider and destroys the object.
    /// </summary>
    public void Init(float durationParam, float radiusParam)
    {
        duration = durationParam;
        radiusZone = radiusParam;
        customStart();
    }

    void customStart ()
    {
        SetPrt();

        // With the default 2 s, looping stops at 1.4 s, the collider goes off at 2 s and the
        // object is destroyed at 3.1 s.
        livingTime = duration +1.1f;
        // A duration under 0.6 s stops looping on the first unpaused frame.
        prtChildrenTime = duration - 0.6f;
        colliderDisableTime = duration;
    }
	
	void Update () {

        if (Game.pause)
            return;

        // Destroy takes effect after the current frame, so the rest of this Update still runs.
        if (livingTime>0)
            livingTime -= Time.deltaTime;
        else Destroy(gameObject);

        if (!isPrtChildrenOff)
        {
            if (prtChildrenTime>0)
            prtChildrenTime -= Time.deltaTime;
            else
            {
                for (int i=0;i<prtChanged.Length;i++)
                {
                    var main = prtChanged[i].main;
                    main.loop = false;
                }
                isPrtChildrenOff = true;
            }
        }

        if (!isColliderOff)
        {
            if (colliderDisableTime > 0)
                colliderDisableTime -= Time.deltaTime;
            else
            {
                gameObject.GetComponent<CircleCollider2D>().enabled = false;
                isColliderOff = true;
            }
        }
    }
}
