/*
 * On each enable, turns off emission on every particle system in this object and its children. It
 * then waits one frame, turns emission back on and restarts each system with its children via
 * Play(true).
 */
using System.Collections;
using UnityEngine;

public class CFX_ShurikenThreadFix : MonoBehaviour
{
    private ParticleSystem[] systems;

    private void OnEnable()
    {
        systems = GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem ps in systems)
        {
            ParticleSystem.EmissionModule emission = ps.emission;
            emission.enabled = false;
        }
        StartCoroutine("WaitFrame");
    }

    private IEnumerator WaitFrame()
    {
        yield return null;
        foreach (ParticleSystem ps in systems)
        {
            ParticleSystem.EmissionModule emission = ps.emission;
            emission.enabled = true;
            ps.Play(true);
        }
    }
}
