/*
 * Shows the endless-mode level window in one of two layouts. The start layout shows the survival
 * description. The finish layout fills waves, rewards, kills and score from
 * Game.playerEndlessScores and labels the button as restart. Show(closeOk, closeNo, isFinished)
 * stores the layout flag that OnShowing reads later, so it has to run before the window opens. It
 * then stores the callbacks and opens the window through the inherited Show. The info button opens
 * the endless statistics window.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIWindowEndlessLevelInfo : UIWindowLevelInfo
{
	[SerializeField]
	private Button infoButton;

	[SerializeField]
	private GameObject startScreen;
	[SerializeField]
	private GameObject finishScreen;
	[SerializeField]
	private GameObject headerHolder;

	[SerializeField]
	private Text waves;
	[SerializeField]
	private Text score;
	[SerializeField]
	private Text rewards;
	[SerializeField]
	private Text enemiesKilled;
	[SerializeField]
	private Text header;

	private bool isFinishedScreen;

    

    protected override void OnInitialize()
    {
        base.OnInitialize();
		infoButton.onClick.AddListener(showStatistics);
    }

	private void showStatistics()
	{
		Game.ui.endlessStatistics.Show(null);
	}

	protected override void OnShowing()
	{
		if (isFinishedScreen)
		{
			waves.text = Game.playerEndlessScores.waveIdx.ToString();
			rewards.text = Game.playerEndlessScores.levelCoinsRewards.ToString();
			enemiesKilled.text = Game.playerEndlessScores.enemiesDestroyed.ToString();
			score.text = Game.playerEndlessScores.levelScores.ToString();
		}
		else
		{
			// The start layout turns the header holder back on, because a finish layout without a
			// new high score hides it.
			header.text = STRING.Get(StringIDs.survival_level_description.ToString());
			headerHolder.gameObject.SetActive(true);
		}
		base.OnShowing();
	}

    public void Show(Action closeOk, Action closeNo, bool isFinished = false)
    {
	    // Kept in a field because OnShowing, which runs later from the base Show, branches on it.
	    isFinishedScreen = isFinished;
		_ok.text = isFinishedScreen ? STRING.Get(StringIDs.restart.ToString()) : STRING.Get(StringIDs.start_level.ToString());
		startScreen.SetActive(!isFinishedScreen);
		finishScreen.SetActive(isFinishedScreen);

		if (isFinished)
		{
			if (Game.playerEndlessScores.isNewHighScore)
			{
				header.text = STRING.Get(StringIDs.new_highscore.ToString());
			}
			else	
			{
				headerHolder.gameObject.SetActive(false);
			}
		}

	    // A null argument keeps whatever callback was stored earlier instead of clearing it.
	    if (closeOk != null)
        {
            _callbackOk = closeOk;
        }

        if (closeNo != null)
        {
            _callbackNo = closeNo;
        }
        Show(null);
    }
}
