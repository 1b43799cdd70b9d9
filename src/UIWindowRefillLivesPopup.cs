/*
 * Sells lives for coins: one heart costs 300 and a full refill costs 1000. Both buttons do nothing
 * when lives are already at GameData.MaxLives. A successful buy spends coins, refreshes the
 * counters silently, plays a sound and an animation, and sends analytics plus a GameRecord with
 * the negative price. A failed buy records insufficient funds with the positive price and opens
 * the go-to-shop popup. Hiding returns to the main screen unless the lose or fatality popup is
 * visible.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIWindowRefillLivesPopup : UIWindow
{
	public Action callback;

	[SerializeField] private Button refillButtonOneLife;
	[SerializeField] private Button refillButtonAllLives;

	[SerializeField] private Animator singleHeartAnimator;
	[SerializeField] private Animator allHeartsAnimator;

	[SerializeField] private Text oneHeartPriceText;
	[SerializeField] private Text allHeartsPriceText;

	public const int oneHeartPrice = 300;
	public const int allHeartsPrice = 1000;

	private UILivesPanel uiLivesPanel;

	protected override void OnInitialize()
	{
		base.OnInitialize();
		
		refillButtonOneLife.onClick.AddListener(buyOneLife);
		refillButtonAllLives.onClick.AddListener(buyAllLives);
		uiLivesPanel = Game.ui.resources.uiLivesPanel;

		oneHeartPriceText.text = oneHeartPrice.ToString();
		allHeartsPriceText.text = allHeartsPrice.ToString();
	}

	public void Show(Action closeCallback, UIWindow callerWindow = null)
	{
		base.Show(callerWindow);
		callback = closeCallback;
	}

	private void buyOneLife()
	{
		if (Game.data.lives == GameData.MaxLives)
		{
			return;
		}
		
		if (Game.playerCoins.canSpend(oneHeartPrice))
		{
			Game.playerCoins.spend(oneHeartPrice);
			Game.ui.resources.refreshResourcesSilently();
			Game.sound.PlaySound(TapSfxType.UIPurchase);

			// The heart animation starts before addLife updates the player's lives.
			uiLivesPanel.animateHeartUp();
			Game.player.addLife();
			singleHeartAnimator.SetTrigger("spend");
			Game.analyticsHelper.SendEvent(new AnalyticsEvent("restore_1_life"));
			Game.Send(new GameRecord(GameRecordType.PurchaseLifes, "restore_1_life", 0, -oneHeartPrice));
		}
		else
		{
			Game.Send(new GameRecord(GameRecordType.InsufficientFunds, "failed_restore_1_life", 0, oneHeartPrice));
			Game.ui.goToShopPopup.Show();
		}
	}

	private void buyAllLives()
	{
		if (Game.data.lives == GameData.MaxLives)
		{
			return;
		}
		
		if (Game.playerCoins.canSpend(allHeartsPrice))
		{
			Game.playerCoins.spend(allHeartsPrice);
			Game.ui.resources.refreshResourcesSilently();
			Game.player.HardRecoverLives();

			Game.sound.PlaySound(TapSfxType.UIPurchase);
			
			allHeartsAnimator.SetTrigger("spend");
			Game.analyticsHelper.SendEvent(new AnalyticsEvent("restore_5_lives"));
			Game.Send(new GameRecord(GameRecordType.PurchaseLifes, "restore_5_lives", 0, -allHeartsPrice));
			// Invoke can only call a parameterless method by name, so the private hide wrapper
			// stands in for Hide with its default argument.
			Invoke(nameof(hide),0.75f);
		}
		else
		{
			Game.Send(new GameRecord(GameRecordType.InsufficientFunds, "failed_restore_5_lives", 0, allHeartsPrice));
			Game.ui.goToShopPopup.Show();
		}
	}

	private void hide()
	{
		Hide();
	}

	public override void Hide(bool showCallerWindow = true)
	{
		base.Hide(showCallerWindow);
		
		// Hide(false) from the back button takes this path too, so closing can still lead to the
		// main screen.
		if (Game.ui.losePopup.isVisible is false && Game.ui.fatalityPopup.isVisible is false)
		{
			Game.TrueLevelManager.ToMainScreen();
		}
	}
	protected override void OnBackClick()
	{
		base.OnBackClick();
		if(callback != null) callback();
		Hide(false);
	}
}
