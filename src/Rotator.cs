/*
 * Spins its object by speed degrees on each axis every frame, not scaled by frame time.
 */
using UnityEngine;

public class Rotator : MonoBehaviour {

    [SerializeField] private Vector3 speed = Vector3.right;

    private void Update()
    {
        transform.Rotate(speed);
    }
}
