/*
 * Tracks one level's score, a hit streak, and a high score that starts as the best saved per-level
 * score. Every score change refreshes the HUD. After updateHighScores marks the level ended, later
 * streak points keep updating the high score.
 */
using UnityEngine;
using System.Linq;

public class PlayerScores {

    public int highScore { get; private set; }
    public int levelScores { get; private set; }
    public int kills;
    public int levelCoinsRewards;
    public int hitsInARow;
    public bool isNewHighScore { get; private set; }
    public const int MIN_HITS_IN_A_ROW = 3;
    public const int HITS_IN_A_ROW_INTERVAL = 5;
    bool isLevelEnded;

    /// <summary>
    /// True at every fifth hit in the streak, and also when the streak is zero.
    /// </summary>
    public bool receiveAmmoReward { get { return hitsInARow % HITS_IN_A_ROW_INTERVAL == 0; } }

    public PlayerScores()
    {
    }

    public PlayerScores(int initialKills)
    {
        kills = initialKills;
        if (Game.data.scoresPerLevel.Count > 0)
        {
            highScore = Game.data.scoresPerLevel.Max(x => x.scores);
        }
    }

    public void updateHighScores()
    {
        isLevelEnded = true;

        if (highScore < levelScores)
        {
            highScore = levelScores;
            isNewHighScore = true;
        }
    }

    public void addScoresInARow()
    {
		if (++hitsInARow < MIN_HITS_IN_A_ROW)
		{
			return;
		}
        // Points start on the third hit: singleHitScore times hitsInARowMultiplier raised to hits
        // minus three, rounded up. With 10 and 1.5, hit 3 gives 10 and hit 4 gives 15.
        int hitScore = Mathf.CeilToInt(Config<BonusConfigs>.instance.singleHitScore*Mathf.Pow(Config<BonusConfigs>.instance.hitsInARowMultiplier,(hitsInARow-MIN_HITS_IN_A_ROW)));
        levelScores += hitScore;
        if (isLevelEnded) {
            updateHighScores();
        }
        Game.ui.hud.UpdateScores();
    }

    public void addComboScores(int combo)
    {
        levelScores += combo * Config<BonusConfigs>.instance.comboKillsPointsMultiplier;
        Game.ui.hud.UpdateScores();
    }

    public void addLevelScores(int scores)
    {
        levelScores += scores;
        Game.ui.hud.UpdateScores();
    }

    /// <summary>
    /// kills and highScore are kept across a reset.
    /// </summary>
    public virtual void reset()
    {
        isNewHighScore = false;
        levelScores = hitsInARow = levelCoinsRewards = 0;
        isLevelEnded = false;
    }
}
