/*
 * Each time the object is enabled, scales it from the curve's start (0.81) up to 1. The curve is
 * read at elapsed time × _speed (10), so the pop takes about 0.1 s.
 */
using UnityEngine;

public class UIPopupScaller : MonoBehaviour
{
    private float _time;
    private float _speed = 10;

    public static readonly AnimationCurve _popCurve = new AnimationCurve(new Keyframe(0, 0.81f, 0.7735093f, 0.7735093f), new Keyframe(1, 1, -0.2167279f, -0.2167279f));

    private void OnEnable()
    {
        StartCoroutine(FadeIn());
        // StartCoroutine has already run the first step. This line resets the scale so the first
        // frame shows the curve's start value.
        transform.localScale = Vector3.one * _popCurve.Evaluate(0);
    }

    System.Collections.IEnumerator FadeIn()
    {
        _time = 0.0f;

        while (_time * _speed < 1)
        {
            _time += Time.deltaTime;
            // After the loop's last step, the read position can pass 1. The curve is then past its
            // last key, at 1.
            transform.localScale = Vector3.one * _popCurve.Evaluate(_time * _speed);
            yield return null;
        }
    }
}
