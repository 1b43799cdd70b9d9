using UnityEngine;

public class rotateprt : MonoBehaviour {

	// Update is called once per frame
	void Update () {
        // Fixed 10 degrees per frame, so spin speed follows frame rate.
        gameObject.transform.Rotate(0f, 0f, 10f);	
	}
}
