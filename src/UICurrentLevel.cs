/*
 * A marker that sits on the selected level button and can teleport between buttons. It fades out
 * along fadeCurve, stays invisible for half a second, moves under the new target, plays particles
 * and fades back in along revealCurve, then fires OnTeleported after twice the reveal duration.
 * The first target is attached at once with no animation. Both phases share the timer t and the
 * duration taken in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICurrentLevel : MonoBehaviour {

    public Text          level;
    public Image         currentLevelImage;
    public VoidDelegate  OnTeleported;

    private UIButtonLevel _target;

    [SerializeField]
    private AnimationCurve  fadeCurve;
    [SerializeField]
    private AnimationCurve  revealCurve;
    [SerializeField]
    private CanvasGroup     canvasGroup;
    [SerializeField]
    private ParticleSystem  particles;

    private float  t;
    private float  revealTime;
    private float  invisibilityTime;
    private bool   isFading;
    private bool   isRevealing;

    private void Start()
    {
        invisibilityTime = 0.5f;
        // The duration comes from fadeCurve's last key and also bounds the reveal, so revealCurve
        // is sampled only over that span.
        revealTime = fadeCurve.keys[fadeCurve.keys.Length - 1].time;
    }

    public void ResetTarget()
    {
        _target = null;
    }

	public void SetTargetButton(UIButtonLevel target, bool isAnimate)
	{
		if (_target != null)
		{
            // Gives the previous button back its own first child Image as the press graphic before
            // moving on.
            _target.GetComponent<Button>().targetGraphic = _target.transform.GetComponentInChildren<Image>();
			_target = target;
			// Without animation, and with no fade under way, the marker moves under the new button
			// at once; a fade under way moves it when its reveal starts.
			if (isAnimate)
			{
				startFade();
			}
			else if (!isFading)
			{
				transform.SetParent(_target.transform, false);
				transform.localPosition = Vector3.zero;
				// The marker's first child Image becomes the button's press graphic, so the button
				// tint shows on the marker.
				_target.button.targetGraphic = transform.GetChild(0).GetComponent<Image>();
				level.text = _target.levelNumber.ToString();
			}
		}
		else
		{
			// The first attachment leaves the button's press graphic unchanged.
			_target = target;
            transform.SetParent(_target.transform, false);
            transform.localPosition = Vector3.zero;
            level.text = _target.levelNumber.ToString();
            return;
        }
	}

    private void onTeleported()
    {
        if (OnTeleported != null)
            OnTeleported();
    }

    private void startReveal()
    {
        transform.SetParent(_target.transform, false);
        transform.localPosition = Vector3.zero;

        particles.Play();

        _target.button.targetGraphic = transform.GetChild(0).GetComponent<Image>();

        level.text = _target.levelNumber.ToString();
        // The shared timer restarts from zero for the reveal phase.
        t = 0;
        isRevealing = true;
    }

    private void startFade()
    {
        t = 0;
        isFading = true;
    }

    private void Update()
    {
        if (isFading)
        {
            if (t < revealTime)
            {
                canvasGroup.alpha = fadeCurve.Evaluate(t);
                t += Time.deltaTime;
            }
            else
            {
                isFading = false;
                // Invoke calls methods by name, so renaming startReveal or onTeleported breaks
                // these calls with no compile error.
                Invoke("startReveal", invisibilityTime);
            }
        }

        if (isRevealing)
        {
            if (t < revealTime)
            {
                canvasGroup.alpha = revealCurve.Evaluate(t);
                t += Time.deltaTime;
            }
            else
            {
                isRevealing = false;
                // With a revealTime of 0.8, the callback fires 1.6 seconds after the reveal ends.
                Invoke("onTeleported", 2 * revealTime);
            }
        }
    }
}
