/*
 * A pop-up message for combo kills, hits in a row or coins that appears at a normalized screen
 * position for 1.5 seconds. display restores the content's recorded layout, fills in the counter
 * or coin text, moves the content away from screen edges, shows it and restarts the hide timer.
 * Messages coordinate through the HUD: a combo message hides the coins and hits-in-a-row messages,
 * other messages give way while the combo message is visible, and the hits-in-a-row message takes
 * over a visible coins message's amount.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HUDMessage : MonoBehaviour
{
	[SerializeField]	private Text		_counterText;
	[SerializeField]	private Text		_coinsText;
	[SerializeField]	private GameObject	_content;

	public HudMessage	hudMessage;

	public bool			isContentVisible
	{
		get { return _content.activeSelf; }
	}

	public int Coins
	{
		get;
		private set;
	}

	private bool					isLayoutRecorded = false;
	private const float				HUD_MESSAGE_DURATION = 1.5f;
	private Coroutine				_hideMessageCoroutine;
	private Vector2					_pivot;
	private Vector2					_anchorMin;
	private Vector2					_anchorMax;
	private Vector3					_anchoredPosition;


	/// <summary>
	/// The root is anchored at the given 0-1 point, then the content is placed by the first
	/// matching rule: near the left edge it hangs to the right, near the right edge it hangs to the
	/// left, and near the top it drops below; middle positions keep the restored layout.
	/// </summary>
	private void		adjustPositionWithinScreen(Vector2 position)
	{
		var			rect = GetComponent<RectTransform>();
		rect.anchorMax = rect.anchorMin = position;

		rect = _content.GetComponent<RectTransform>();
		if (position.x <= 0.2f)
		{
			rect.anchorMin = rect.anchorMax = new Vector2(1f, 0.5f);
			rect.pivot = new Vector2(0f, 0.5f);
			var			anchoredPosition = rect.anchoredPosition;
			anchoredPosition.x = 0f;
			rect.anchoredPosition = anchoredPosition;
		}
		else if (position.x >= 0.8f)
		{
			rect.anchorMin = rect.anchorMax = new Vector2(0f, 0.5f);
			rect.pivot = new Vector2(1f, 0.5f);
			var			anchoredPosition = rect.anchoredPosition;
			anchoredPosition.x = 0f;
			rect.anchoredPosition = anchoredPosition;
		}
		else if (position.y >= 0.8f)
		{
			rect.anchorMin = rect.anchorMax = Vector2.zero;
			rect.pivot = new Vector2(0.5f, 0f);
			var			anchoredPosition = rect.anchoredPosition;
			// The coins message drops three content heights, the others one: with a height of 40,
			// that is y = -120 or -40.
			int			gap = hudMessage == HudMessage.coins ? -3 : -1;
			anchoredPosition.y = gap * rect.sizeDelta.y;
			rect.anchoredPosition = anchoredPosition;
		}
	}

	/// <summary>
	/// Returns the content's anchored position moved left by the content's own width.
	/// </summary>
	private Vector3		allignMessageHorizontal(RectTransform rect)
	{
		var			anchoredPosition = rect.anchoredPosition;
		anchoredPosition.x = -rect.sizeDelta.x;
		return anchoredPosition;
	}

	public void display(Vector2 position, int comboCounter = 0, int coins = 0)
	{
		// The first call records the content's authored layout, and later calls restore it, so
		// each edge adjustment starts from that baseline instead of stacking on the previous one.
		if (isLayoutRecorded == false)
		{
			_pivot = _content.GetComponent<RectTransform>().pivot;
			_anchorMin = _content.GetComponent<RectTransform>().anchorMin;
			_anchorMax = _content.GetComponent<RectTransform>().anchorMax;
			_anchoredPosition = _content.GetComponent<RectTransform>().anchoredPosition;

			isLayoutRecorded = true;
		}
		else
		{
			_content.GetComponent<RectTransform>().pivot = _pivot;
			_content.GetComponent<RectTransform>().anchorMin = _anchorMin;
			_content.GetComponent<RectTransform>().anchorMax = _anchorMax;
			_content.GetComponent<RectTransform>().anchoredPosition = _anchoredPosition;
		}

		_content.SetActive(false);

        Coins = coins;	

        // Zero coins leaves the previous coin text in place.
        if (coins > 0)
        {
            _coinsText.text = "+" + coins;
        }

		if (comboCounter > 0)
		{		
			//	set highest priority message for combo
			Game.ui.hud.hudCoins.disable();
			Game.ui.hud.HudHintsInARow.disable();
			_counterText.text = comboCounter.ToString();
		}
		else
		{
			// A non-combo message is dropped while the combo message is showing.
			if (Game.ui.hud.HudComboKills.isContentVisible)
			{
				disable();
				return;
			}

			if (Game.playerScores.hitsInARow > 0 && hudMessage == HudMessage.hitsInARow)
			{
	            //	pick coins text (not zero) only once per combo streak
	            _coinsText.gameObject.SetActive(Game.ui.hud.hudCoins.isContentVisible);
	            if (Game.ui.hud.hudCoins.isContentVisible)
	            {
	                Game.ui.hud.hudCoins.disable();   
					_coinsText.text = "+" + Game.ui.hud.hudCoins.Coins;
				}
				_counterText.text = Game.playerScores.hitsInARow.ToString();
			}
		}

		adjustPositionWithinScreen(position);
		_content.SetActive(true);
		
		if (_hideMessageCoroutine != null)
			StopCoroutine(_hideMessageCoroutine);
		_hideMessageCoroutine = StartCoroutine(hideMessage());
	}

	private IEnumerator hideMessage()
	{
		yield return new WaitForSeconds(HUD_MESSAGE_DURATION);
		_content.SetActive(false);
	}

	/// <summary>
	/// The content starts hidden each time the object is enabled.
	/// </summary>
	private void		OnEnable()
	{
		disable();
	}

	public void disable()
	{
		if (_hideMessageCoroutine != null)
			StopCoroutine(_hideMessageCoroutine);
		_content.SetActive(false);
	}
}
