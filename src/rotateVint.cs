using UnityEngine;

public class rotateVint : MonoBehaviour {

    Transform rotateVintY;
    public float speedR = 90;

    // Use this for initialization
    void Start () {
        rotateVintY = GetComponent<Transform>();
	}

    // Update is called once per frame
    void Update() {
        // Scaled by deltaTime, so speedR is degrees per second: the default 90 makes a quarter
        // turn each second.
        rotateVintY.rotation *= Quaternion.AngleAxis((speedR * Time.deltaTime), Vector3.forward);

    }
}
