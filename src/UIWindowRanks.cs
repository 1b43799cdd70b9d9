/*
 * Lists every configured rank as a UIRank in a horizontal strip and shows a star progress bar.
 * Initialization builds the entries, hooks setCurrentRank to Game.DataLoaded and records the full
 * fill size. Each showing sets the next-rank sprite, scrolls the strip near the earned rank,
 * re-marks the current rank and refreshes the bar from Game.ranksManager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIWindowRanks : UIWindow
{
	[SerializeField] private System.Action _callbackNo						= null;
	[SerializeField] private GameObject rankPrefab							= null;
	[SerializeField] private Transform ranksHolder							= null;
	[SerializeField] private RectTransform _rankFill						= null;
	[SerializeField] private RectTransform _ranksContent					= null;
	[SerializeField] private Text stars										= null;
	[SerializeField] private Image nextRankImage							= null;

	private Vector2 _rankFillFullSize;
	private int starsTillNextRank;
	private UIRank currentRank;
	private const int minRankOffsert = 2;

	public List<UIRank> ranks { get; private set; }

	protected override void OnInitialize()
	{
		base.OnInitialize();

		_backgroundButton.onClick.AddListener(OnBackClick);
		ranks = new List<UIRank>();
		for (int i = 0; i < Config<RanksConfig>.instance.ranks.Count; i++)
		{
			GameObject go = Instantiate(rankPrefab, ranksHolder);
			UIRank rank = go.GetComponent<UIRank>();
			rank.Init();
			ranks.Add(rank);
		}
		
		Game.DataLoaded += setCurrentRank;
		
		// The prefab's width is stored once, so that later scaling in refreshFillBar never
		// compounds.
		_rankFillFullSize = _rankFill.sizeDelta;
	}

	private void setCurrentRank()
	{
		// Scans from the highest rank down and marks the first whose star requirement fits the
		// player's stars; if none fits, currentRank stays as it was.
		for (int i = ranks.Count - 1; i >= 0; i--)
		{
			if (ranks[i].config.stars <= Game.data.stars)
			{
				ranks[i].setCurrentRank(true);
				currentRank = ranks[i];
				break;
			}
		}
	}

	protected override void OnShowing()
	{
		// Uses the rank after the earned one, or the earned rank itself when no later rank exists.
		int rankIndex = (Game.data.earnedRanks + 1 < Config<RanksConfig>.instance.ranks.Count) ?
			Game.data.earnedRanks + 1 :
			(int)Game.data.earnedRanks;
		nextRankImage.sprite = SpriteHolder.GetSprite( Config<RanksConfig>.instance.ranks[rankIndex].name );

		if (starsTillNextRank == 0)
		{
			// Sums the stars of the earned ranks, and only while the total is still zero.
			for (int i = 0; i < Game.data.earnedRanks; i++)
			{
				starsTillNextRank += Config<RanksConfig>.instance.ranks[i].stars;
			}
		}

		if (currentRank != null)
		{
			currentRank.setCurrentRank(false);
		}
		
		if (Game.data.earnedRanks > minRankOffsert)
		{
			// For example, with 10 ranks, earnedRanks 5 gives scrollPos 3, and earnedRanks 9 (at
			// least 8) gives 10 - 2 - 3 = 5; each step shifts the strip by one prefab width plus
			// the spacing.
			int scrollPos = Game.data.earnedRanks >= Config<RanksConfig>.instance.ranks.Count - minRankOffsert
				? Config<RanksConfig>.instance.ranks.Count - minRankOffsert - 3
				: Game.data.earnedRanks - minRankOffsert;
			_ranksContent.anchoredPosition =
				new Vector2(
					-(rankPrefab.GetComponent<RectTransform>().sizeDelta.x
					+ranksHolder.GetComponent<HorizontalLayoutGroup>().spacing) * scrollPos,
					_ranksContent.anchoredPosition.y
				);
		}

		setCurrentRank();
		
		base.OnShowing();
		
		refreshFillBar();
	}

	public void refreshFillBar()
	{
		stars.text = $"{Game.ranksManager.stars}/{Game.ranksManager.starsToNextRank}";
		Vector2 size = _rankFillFullSize;
		// The width is scaled by the star ratio; for example, 30/120 stars gives a quarter of the
		// full width.
		size.x *= (float)Game.ranksManager.stars / (float)Game.ranksManager.starsToNextRank;
 		_rankFill.sizeDelta = size;
	}

	protected override void OnBackClick()
	{
		base.OnBackClick();
		
		if(_callbackNo != null) _callbackNo();
		
		Hide(false);
	}
}
