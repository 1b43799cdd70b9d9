using UnityEngine;

/// <summary>
/// The ends of a boss laser: where it starts, where it aims, and the particles at its start.
/// </summary>
public class LaserOnOff : MonoBehaviour
{
    public GameObject startLaserPos;
    public GameObject goalLaserPos;
    public GameObject laserPrtStart;
}
