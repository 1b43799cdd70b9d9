/*
 * Tracks star progress toward the next rank, using thresholds from the ranks config; stars counts
 * the stars earned past the current rank's threshold. The constructor derives that progress from
 * saved totals and subscribes to level ends. A won level adds newly earned stars, which can earn a
 * rank, update the rank button and popup, and set a flag.
 */
using UnityEngine;
using System.Linq;

public class RanksManager
{
	public int stars { get; private set; }
	public int starsToNextRank { get; private set; }
	bool _hasReceivedNewRank;
	public bool hasReceivedNewRank
	{
		// Reading clears the flag, so only the first read after a new rank returns true.
		get
		{
			if (_hasReceivedNewRank)
			{
				_hasReceivedNewRank = false;
				return true;
			}
			else
			{
				return false;
			}
		}
	}
	
	public RanksManager() {
        if (Game.data.earnedRanks == 0)
        {
		    stars = (int)Game.data.stars;
		    starsToNextRank = Config<RanksConfig>.instance.ranks[(int)Game.data.earnedRanks + 1].stars;
        }
        else if (Game.data.earnedRanks < Config<RanksConfig>.instance.ranks.Count - 1)
        {
            // With thresholds 0, 10, 25, 45, rank 1 and 18 saved stars give 8 of 15.
            stars = Game.data.stars - Config<RanksConfig>.instance.ranks[Game.data.earnedRanks].stars;
            starsToNextRank = Config<RanksConfig>.instance.ranks[Game.data.earnedRanks + 1].stars - Config<RanksConfig>.instance.ranks[Game.data.earnedRanks].stars;
        }
        else
        {
            // At the top rank both values equal its threshold and the counter is hidden.
            stars = starsToNextRank = Config<RanksConfig>.instance.ranks[Game.data.earnedRanks].stars;
            Game.ui.main.ranksButton.starsCount.gameObject.SetActive(false);
        }
		Game.TrueLevelManager.OnLevelEnd += OnLevelEnd;
	}

	void OnLevelEnd(ILevel level, System.Collections.Generic.List<IQuestObjective> questResults, RewardLevelData rewardLevelData)
	{
		// A manager replaced by a later data load stays subscribed; only the current one counts.
		if (!level.isWon || Game.ranksManager != this)
		{
			return;
		}
		
		// This run's stars are the number of completed quest objectives.
		int sessionStars = questResults.Count(x=>x.isCompleted);
		
		StarsPerLevel levelStars = Game.data.starsPerLevel.FirstOrDefault(x=>x.levelNumber==level.getConfig().number);
		if (levelStars == null)
		{
			// A level's first win adds stars only if another level already has a record, so the
			// first recorded level adds none. A replay adds only the gain over the stored count: 1
			// stored and 3 now adds 2.
			if (Game.data.starsPerLevel.Count > 0)
			{
				addStars(sessionStars);
			}
			Game.data.starsPerLevel.Add(new StarsPerLevel() {levelNumber=level.getConfig().number, stars=sessionStars});
		}
		else if(levelStars.stars < sessionStars)
		{
			addStars(sessionStars-levelStars.stars);
			levelStars.stars=sessionStars;
		}
	}

	void addStars(int starsToAdd)
	{
		stars += starsToAdd;
		displayStarsCount();
		checkStarsNumber();
	}

	public void displayStarsCount()
	{
        Game.ui.main.ranksButton.starsCount.text = string.Format("{0}/{1}", stars, starsToNextRank);
	}

	void checkStarsNumber()
	{
		// Only one rank is gained per call; extra stars carry over but can't trigger a second rank
		// until more stars are added. None is gained past the top rank.
		if (stars >= starsToNextRank && (int)Game.data.earnedRanks + 1 < Config<RanksConfig>.instance.ranks.Count)
		{
			stars -= starsToNextRank;
			earnNewRank();
		}
	}

	void earnNewRank()
	{
		Game.data.earnedRanks ++;
		_hasReceivedNewRank = true;
		Game.ui.ranksPopup.ranks[(int)Game.data.earnedRanks].earn();
		if ((int)Game.data.earnedRanks + 1 < Config<RanksConfig>.instance.ranks.Count)
		{
            // The new goal is the gap between the next two thresholds: 45 minus 25 gives 20.
            starsToNextRank = Config<RanksConfig>.instance.ranks[Game.data.earnedRanks + 1].stars - Config<RanksConfig>.instance.ranks[Game.data.earnedRanks].stars;
        }
		else
		{
            starsToNextRank = Config<RanksConfig>.instance.ranks[Game.data.earnedRanks - 1].stars;
		}
        Game.ui.main.ranksButton.starsCount.gameObject.SetActive(false);
		Game.ui.main.ranksButton.updateNextRankImage();
		displayStarsCount();
		if ((int)Game.data.earnedRanks == 1)
		{
			Game.ui.main.ranksButton.spawnPointer();
		}
        Game.analyticsHelper.SendEvent(new AnalyticsEvent("earnRank_" + Game.data.earnedRanks + "_onLevel_" + Game.data.currentMapLevel));
	}
}
