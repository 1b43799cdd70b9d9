/*
 * Pulses a UI marker by setting its x and y scale each frame to an animation curve's value,
 * restarting whenever time passes the curve's last key.
 */
using UnityEngine;

public class Bumper : MonoBehaviour {

    [SerializeField]
    RectTransform marker;

	[SerializeField]
	AnimationCurve animationCurve;

    float currentValue;
	float duration;
	float t;

	void Start()
	{
		animationCurve.postWrapMode = WrapMode.Loop;
		// One pulse lasts until the last key's time, so the curve needs at least one key.
		duration = animationCurve.keys [animationCurve.keys.Length - 1].time;
	}

    void Update () {
        if (t<=duration)
        {
            t += Time.deltaTime;
            currentValue = animationCurve.Evaluate(t);
            marker.localScale = new Vector3(currentValue, currentValue, 1);
        }
        else
        {
            t = 0;
        }
	}
}
