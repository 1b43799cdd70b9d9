/*
 * Animates a UI Text from its current number toward a target once Refresh arms it, stepping in
 * Update each frame and writing the value between localized prefix and postfix strings.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextCounter : MonoBehaviour
{
	public Text _text;
	public string prefix;
	public string postfix;

	private int oldValue;
	private int targetValue;
	private int delta;
	private bool isCounting;
	private float _duration = 1f;

	public float duration { get { return _duration; } }

	void Start()
	{
		if (_text.text == string.Empty)
		{
			oldValue = 0;
		}
		else
		{
			int.TryParse(_text.text, out oldValue);
		}
	}

	void Update()
	{
		if (!isCounting)
		{
			return;
		}

		// The step is rounded away from zero (ceil when rising, floor when falling), so the value
		// moves at least one per frame; e.g. delta 100, duration 1, deltaTime 0.016 gives 1.6,
		// rounded to 2.
		var perTick = (Time.deltaTime * delta / _duration);

		if (delta > 0)
		{
			oldValue += Mathf.CeilToInt(perTick);

			// Overshooting is clamped to the target, which also stops counting.
			if (oldValue > targetValue)
			{
				oldValue = targetValue;
				isCounting = false;
			}
		}
		else
		{
			oldValue += Mathf.FloorToInt(perTick);

			if (oldValue < targetValue)
			{
				oldValue = targetValue;
				isCounting = false;
			}
		}

		refreshText(oldValue);
	}

	public void Refresh(int _targetValueParam, float durationParam = 1f)
	{
		if(oldValue == _targetValueParam)
		{
			_text.text = string.Empty;
			oldValue = 0;
		}
		else
		{
			// If the displayed text is not a plain integer, TryParse leaves oldValue at 0.
			int.TryParse(_text.text, out oldValue);
		}
		
		_duration = durationParam;
		targetValue = _targetValueParam;
		delta = (targetValue - oldValue);
		isCounting = true;
	}

	public void RefreshSilently(int _targetValueParam, float durationParam = 1f)
	{
		isCounting = false;
		refreshText(_targetValueParam);
	}

	private void refreshText(int value)
	{
		_text.text = string.Format("{0} {1} {2}", STRING.Get(prefix), value, STRING.Get(postfix));
	}
}
