/*
 * Stats tab that fills the profile texts from Game.data when shown, with accuracy computed by the
 * static Accuracy helper.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class UIWindowProfileTab_Stats : BaseUIWindowTab
{
	[ SerializeField ] private Text _name       = null;
	[ SerializeField ] private Text _accuracy   = null;
	[ SerializeField ] private Text _highscore  = null;
	[ SerializeField ] private Text _totalscore = null;
	[ SerializeField ] private Text _shots      = null;
	[ SerializeField ] private Text _comboKills = null;
	[ SerializeField ] private Text _kills      = null;

	public override void Show()
	{
        base.Show();
        // The name text stays unchanged when no Facebook data exists.
        if (Game.data.facebookData != null) 
		    _name.text = Game.data.facebookData.first_name + " " + Game.data.facebookData.last_name;

		_accuracy  .text = Accuracy( (int) Game.data.hits, (int) Game.data.shots );
		// The highscore is the largest per-level score, or 0 with no levels, where Max would
		// throw.
		_highscore .text = Game.data.scoresPerLevel.Count > 0 ? Game.data.scoresPerLevel.Select( x => x.scores ).Max().ToString() : ( 0 ).ToString();
		_totalscore.text = Game.data.totalScore.ToString();
		
		_kills     .text = Game.data.kills.ToString();
		_shots     .text = Game.data.shots.ToString();
		
		_comboKills.text = Game.data.comboHits.ToString();

	}

	public static string Accuracy( int hits, int shots )
	{
		// No shots gives "-" instead of dividing by zero.
		if( shots == 0 )
			return "-";

		// The percentage is clamped to 0-100 and truncated: 7 hits of 9 shots gives 77.7, shown as
		// "77%", and 12 of 10 gives "100%".
		float accuracy = ( hits * 100f ) / shots;
		accuracy = Mathf.Clamp( accuracy, 0, 100 );

		return ( int ) accuracy + "%";
	}
}
