/*
 * Runs a two-step rating popup. It first asks whether the player likes the game, using text
 * formatted with the current rank name. Yes switches the animator to the review step, and No
 * closes the popup. Each answer sends a RateGame GameRecord, and review Yes also opens a web page.
 * Closing disables every button and then destroys the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIWindowReview : UIWindow
{
	[SerializeField] private Text text;
	[SerializeField] private Button likeYes;
	[SerializeField] private Button likeNo;
	[SerializeField] private Button reviewYes;
	[SerializeField] private Button reviewNo;
	[SerializeField] private Animator animator;

	protected override void OnInitialize()
	{
		base.OnInitialize();
		print(text == null);
		
		likeYes.onClick.AddListener(OnLikeYes);
		likeNo.onClick.AddListener(OnLikeNo);
		
		reviewYes.onClick.AddListener(OnReviewYes);
		reviewNo.onClick.AddListener(OnReviewNo);
	}

	protected override void OnShowing()
	{
		base.OnShowing();
		text.text = string.Format(STRING.Get(StringIDs.do_you_like_the_game_review.ToString()),
			STRING.Get(Config<RanksConfig>.instance.ranks[Game.data.earnedRanks].name));
	}

	private void OnLikeYes()
	{
		Game.Send(new GameRecord(GameRecordType.RateGame, "like_game_yes"));

		// Disabling both like buttons stops a second like answer from being recorded during the
		// switch.
		likeNo.interactable = likeYes.interactable = false;
		animator.SetTrigger("switch");
	}

	private void OnLikeNo()
	{
		Game.Send(new GameRecord(GameRecordType.RateGame, "like_game_no"));
		hideAndDestroy();
	}

	private void OnReviewNo()
	{
		Game.Send(new GameRecord(GameRecordType.RateGame, "rate_game_no"));
		hideAndDestroy();
	}
	
	private void OnReviewYes()
	{
		Game.Send(new GameRecord(GameRecordType.RateGame, "rate_game_yes"));
		Application.OpenURL("http://unity3d.com/");
		hideAndDestroy();
	}

	private void hideAndDestroy()
	{
		likeNo.interactable = reviewNo.interactable = reviewYes.interactable = likeYes.interactable = false;
		animator.SetTrigger("hide");
		// The content goes after 1 s and the whole object after 1.1 s, which leaves the hide
		// animation time to play.
		Destroy(content, 1);
		Destroy(gameObject, 1.1f);
	}
}
