/*
 * Fills the endless statistics window from the endless totals in Game.data each time it is shown.
 * Accuracy is computed from endless hits and shots by the profile stats helper. After all texts
 * are set, it ends by calling reset on Game.playerEndlessScores.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIWindowEndlessLevelStats : UIWindow
{
	[SerializeField] 
	private Text kills;
	[SerializeField] 
	private Text comboKills;
	[SerializeField] 
	private Text shots;
	[SerializeField]
	private Text accuracy;
	[SerializeField] 
	private Text wave;
	[SerializeField] 
	private Text totalScores;
	[SerializeField] 
	private Text highScore;
	[SerializeField] 
	private Text rewards;

	protected override void OnShowing()
	{
		base.OnShowing();

		kills.text = Game.data.killsEndless.ToString();
		comboKills.text = Game.data.comboKillsEndless.ToString();
		shots.text = Game.data.shotsEndless.ToString();
		wave.text = Game.data.wavesEndlessMax.ToString();
		totalScores.text = Game.data.totalScoreEndless.ToString();
		rewards.text = Game.data.rewardsEndless.ToString();
		highScore.text = Game.data.highScoreEndless.ToString();
		accuracy.text = UIWindowProfileTab_Stats.Accuracy((int)Game.data.hitsEndless, (int) Game.data.shotsEndless);
		Game.playerEndlessScores.reset();
	}
}
