/*
 * Displays one rank's name, avatar sprite and coin gain from a RankConfig. The reward header, the
 * gain label and the ammo container are hidden for the "private" rank. Hiding reopens the ranks
 * popup and runs the close callback. Once hidden, it clears the extra ammo reward entries.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIWindowRankPopup : UIWindow
{
	[SerializeField] private Text		rankName;
	[SerializeField] private Image		avatarEarned;
	[SerializeField] private Text		gainValueEarned;
	[SerializeField] private GameObject	closeButton;
	[SerializeField] private GameObject shiningEarnedRank;
	[SerializeField] private GameObject rewardHeader;

	[SerializeField] private Transform rankAmmoRewardContainerEarned;
	
	private RankConfig config;
	private Action _callbackNo;

	protected override void OnInitialize()
	{
		base.OnInitialize();
		closeButton.GetComponent<Button>().onClick.AddListener(OnBackClick);
	}

	public void Show(bool isNewRank = false, RankConfig configParam = null, bool isEarned = false, Action closeCallback = null, Action okCallback = null, UIWindow callerWindow = null)
	{
		// configParam must be non-null, because its name is read right after this call.
		base.Show(callerWindow);

		config = configParam;
		_callbackNo = closeCallback;
		
		rankName.text = STRING.Get(config.name);
		rewardHeader.SetActive(config.name != "private");
		gainValueEarned.gameObject.SetActive(config.name != "private");
		rankAmmoRewardContainerEarned.gameObject.SetActive(config.name != "private");
		shiningEarnedRank.SetActive(isEarned);

		if (isNewRank) Game.sound.PlaySound(TapSfxType.Rank);
		
		avatarEarned.sprite = SpriteHolder.GetSprite(config.name);
		
		gainValueEarned.text = "+" + config.coinsGain;
	}

	protected override void OnHiding()
	{
		base.OnHiding();
		
		Game.ui.ranksPopup.Show();
		if (_callbackNo != null) _callbackNo();
	}

	protected override void OnHid()
	{
		base.OnHid();
		
		// The loop starts at 1, so child 0 of the container is kept and only the added entries are
		// destroyed.
		for (int i = 1; i < rankAmmoRewardContainerEarned.childCount; i++)
		{
			Destroy(rankAmmoRewardContainerEarned.GetChild(i).gameObject);
		}
	}
}
