using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Victory screen. It reveals rewards, quest stars and score step by step, and a speed-up button
/// shortens the remaining delays.
/// </summary>
public class UIWindowVictory : UIWindow
{
    /// <summary>
    /// Text board with wining information
    /// </summary>
    [SerializeField]
    private Text _header;

    /// <summary>
    /// Close window button
    /// </summary>
    [SerializeField]
    private Button _okButton;

    [SerializeField]
    private Button _replayButton;

    /// <summary>
    /// This button speeds up rewards showing
    /// </summary>
    [SerializeField]
    private Button _speedUpButton;

    /// <summary>
    /// The callback of wining
    /// </summary>
    [SerializeField]
    private Action _callbackOk;

    [SerializeField]
    private UIQuestResult questResultPrefab;

    [SerializeField]
    private GameObject rewardIconPrefab;

    [SerializeField]
    private List<GameObject> winStars;

    [SerializeField]
    private Transform levelInfoImageHolder;

    [SerializeField]
    private Transform levelInfoQuestHolder;

    [SerializeField]
    private RectTransform ribbon;

    [SerializeField]
    private Animator scoreTextAnimator;

    [SerializeField]
    private AnimationCurve ribbonAnimationCurve;

    /// <summary>
    /// Score of the level
    /// </summary>
    private int _scores;

    /// <summary>
    /// Container for level's data about rewards and quests
    /// </summary>
    private RewardLevelData rewardLevelData;

    /// <summary>
    /// Allows to control size of reward images
    /// </summary>
    private const float rewardSpriteScale = 1.6f;

    /// <summary>
    /// Allows to speed up showing rewards and quest after winning
    /// </summary>
    private const float animationSpeedUpCoefficient = 10f;

    /// <summary>
    /// Time after which the next sprite icon with its reward and star for completed quest will appear
    /// </summary>
    private float animationSequenceSpeed;

    /// <summary>
    /// Size of ribbon for honor after mission victory, for shifting by score appearance
    /// </summary>
    private Vector2 ribbonInitialSize;

    private readonly Vector2[] REWARDS_PADDING =
     {
        new Vector2(120, 0),
        new Vector2(50, -70),
        new Vector2(0, -100),
        new Vector2(-40, -125)
    };

    /// <summary>
    /// Time after which the next sprite icon with its reward and star for completed quest will appear in non-fast mode
    /// </summary>
    private float animationSequenceBaseSpeed = 0.05f;

    private ILevel level;

    public TextCounter textCounter;

    protected override void OnInitialize()
    {
        base.OnInitialize();

        _okButton.onClick.AddListener(OnOkClick);
        _replayButton.onClick.AddListener(replay);
        _speedUpButton.onClick.AddListener(speedUpAnimationSequence);

        ribbonInitialSize = ribbon.sizeDelta;

        ribbonAnimationCurve.postWrapMode = WrapMode.PingPong;

        // Reward data arrives through the level-end event and is kept for the next Show. Show
        // reads it, so the event must fire before Show.
        Game.TrueLevelManager.OnLevelEnd += rewardsHandler;
    }

    /// <summary>
    /// Listens reward panel event in order to show them in the window
    /// </summary>
    /// <param name="levelParam"></param>
    /// <param name="questResults"></param>
    /// <param name="rewardLevelDataParam"></param>
    private void rewardsHandler(ILevel levelParam, List<IQuestObjective> questResults, RewardLevelData rewardLevelDataParam)
    {
        rewardLevelData = rewardLevelDataParam;
        level = levelParam;
    }

    /// <summary>
    /// Changes scores panel size and score pivot after mission complete
    /// </summary>
    public void shiftScoreText()
    {
        scoreTextAnimator.enabled = false;
        RectTransform scoreTransform = textCounter.GetComponent<RectTransform>();
        // Fixed offsets that place the score text after the animator is turned off.
        scoreTransform.offsetMin = new Vector2(scoreTransform.offsetMin.x, 3);
        scoreTransform.offsetMax = new Vector2(scoreTransform.offsetMax.x, -17);
    }

    public void Show(string headerText, int scores, LevelConfig config, Action closeOk, string okText = "OK", UIWindow callerWindowParam = null)
    {
        Game.sound.PlayWinMusic();

        _speedUpButton.gameObject.SetActive(true);

        // Resets the step delay so a speed-up from the previous victory does not carry over.
        animationSequenceSpeed = animationSequenceBaseSpeed;

        // Old reward and quest items are removed first. Destroy takes effect at the end of the
        // frame.
        clearWindow();
        base.Show(callerWindowParam);

        _header.text = headerText;

        ribbon.sizeDelta = ribbonInitialSize;

        _callbackOk = closeOk;
        _scores = scores;

        StartCoroutine(revealVictoryInfo(scores));
    }

    private void replay()
    {
        Hide(true);
        Game.TrueLevelManager.RestartFromPause(Game.TrueLevelManager.ToMainScreen);
    }

    /// <summary>
    /// Changes animation speed after speed up button clicked
    /// </summary>
    private void speedUpAnimationSequence()
    {
        // Works only once per show. After the first click the speed no longer equals the base
        // value.
        if (!Mathf.Approximately(animationSequenceSpeed, animationSequenceBaseSpeed))
            return;

        // Divides the delay by 10, for example 0.05 becomes 0.005, so reward steps drop from 0.5 s
        // to 0.05 s.
        animationSequenceSpeed = animationSequenceSpeed / animationSpeedUpCoefficient;
        // Level number 0 gets no score line. Otherwise the score is shown at once without
        // counting, because the coroutine skips its counting once the speed has changed.
        if (level.getConfig().number > 0)
        {
            // Capitalizes only the first letter of the localized word, for example "score" becomes
            // "Score: ".
            textCounter.prefix = Char.ToUpper(STRING.Get(StringIDs.score.ToString())[0]) + STRING.Get(StringIDs.score.ToString()).Substring(1) + ": ";

            textCounter.RefreshSilently(_scores, 1f);

            textCounter._text.fontSize = 76;
            textCounter._text.enabled = true;

            if (Game.playerScores.isNewHighScore)
                Invoke("moveScoresPanel", textCounter.duration);
        }
    }

    /// <summary>
    /// Returns stars, score text, buttons and animator to their hidden state for the next show.
    /// </summary>
    protected override void OnHiding()
    {
        base.OnHiding();

        foreach (var star in winStars)
        {
            star.SetActive(false);
        }

        textCounter._text.enabled = false;

        _okButton.gameObject.SetActive(false);
        _replayButton.gameObject.SetActive(false);

        scoreTextAnimator.enabled = true;
    }

    /// <summary>
    /// Instantiates reward prefab with reward text and reward image
    /// </summary>
    /// <param name="reward">Reward number</param>
    /// <param name="sprite">Reward sprite name</param>
    /// <param name="isShadowOn">Whether particular reward need a shadow or not</param>
    private void createRewardItem(int reward, string sprite, bool isShadowOn = false)
    {
        GameObject rewardIcon = Instantiate<GameObject>(rewardIconPrefab, levelInfoImageHolder);
        rewardIcon.GetComponent<UIPanelReward>().Init(reward, sprite, rewardSpriteScale);
        rewardIcon.GetComponentInChildren<Shadow>().enabled = isShadowOn;
    }

    /// <summary>
    /// Runs once per Show. Each wait is a multiple of animationSequenceSpeed, so a speed-up
    /// shortens every later step.
    /// </summary>
    IEnumerator revealVictoryInfo(int scores)
    {
        // spawn quests
        List<UIQuestResult> questResults = new List<UIQuestResult>();
        foreach (IQuestObjective quest in Game.QuestManager.activeQuests)
        {
            UIQuestResult questResult = Instantiate<UIQuestResult>(questResultPrefab, levelInfoQuestHolder).initResult(quest);
            questResults.Add(questResult);
        }

        // get horizontal layout for images holder
        HorizontalLayoutGroup layout = levelInfoImageHolder.GetComponent<HorizontalLayoutGroup>();

        // set correct rewards panels pos
        layout.padding.left = (int)REWARDS_PADDING[rewardLevelData.ammoRewards.Count].x;
        // Padding and spacing depend on the number of ammo rewards. The table has four entries, so
        // 0 to 3 rewards are valid and 4 or more throws.
        layout.spacing = (int)REWARDS_PADDING[rewardLevelData.ammoRewards.Count].y;
        layout.SetLayoutHorizontal();

        // A level named "-1" takes the tutorial path, with fixed rewards and no score or replay.
        if (level.getConfig().name != "-1")
        {
            foreach (var ammoReward in rewardLevelData.ammoRewards)
            {
                string rewardSprite = string.Empty;
                // Uses the icon of the last weapon that matches the type. If none matches, the
                // sprite name stays empty.
                foreach (var weapon in Config<WeaponsConfig>.instance.allWeapons)
                {
                    if (weapon.weaponType == ammoReward.Key)
                        rewardSprite = weapon.icon;
                }

                createRewardItem(ammoReward.Value, rewardSprite, true);

                yield return new WaitForSeconds(animationSpeedUpCoefficient * animationSequenceSpeed);
            }

            createRewardItem(rewardLevelData.coins, "coins small");

            yield return new WaitForSeconds(animationSpeedUpCoefficient * animationSequenceSpeed);
            createRewardItem(rewardLevelData.upgradePoints, "upgrade points");
        }
        else
        {
            layout.padding.left = (int)REWARDS_PADDING[0].x;
            layout.spacing = (int)REWARDS_PADDING[0].y;

            // The tutorial path requires a Rocket0 ammo reward, otherwise the dictionary lookup
            // throws.
            createRewardItem(rewardLevelData.ammoRewards[WeaponType.Rocket0], "player_basic_rocket", true);
            yield return new WaitForSeconds(animationSpeedUpCoefficient * animationSequenceSpeed);
            createRewardItem(Config<BonusConfigs>.instance.tutorialUPReward, "upgrade points");
        }

        // activate quest stars
        int completedCount = Game.QuestManager.activeQuests.Count(x => x.isCompleted);
        
        yield return new WaitForSeconds(animationSpeedUpCoefficient * animationSequenceSpeed);
        // Stars are lit for the first completedCount slots. winStars needs at least as many
        // entries as there are active quests.
        for (int i = 0; i < Game.QuestManager.activeQuests.Count; i++)
        {
            winStars[i].SetActive(i < completedCount);

            if (i < questResults.Count)
                questResults[i].setGoldenStar();

            // Forces a layout pass so the quest list is positioned correctly after the star
            // changes.
            Canvas.ForceUpdateCanvases();
            levelInfoQuestHolder.GetComponent<VerticalLayoutGroup>().SetLayoutVertical();

            yield return new WaitForSeconds(15f * animationSequenceSpeed);
        }

        if (level.getConfig().name != "-1")
        {
            yield return new WaitForSeconds(5f * animationSequenceSpeed);

            // Counts the score up only if the player has not sped up, because
            // speedUpAnimationSequence already shows it.
            if (Mathf.Approximately(animationSequenceBaseSpeed, animationSequenceSpeed))
            {
                // Resets the counter to 0 so the count starts from zero on every victory.
                textCounter.RefreshSilently(0, 0f);
                textCounter.prefix = Char.ToUpper(STRING.Get(StringIDs.score.ToString())[0]) + STRING.Get(StringIDs.score.ToString()).Substring(1) + ": ";

                textCounter.Refresh(scores, 2f);

                textCounter._text.fontSize = 76;
                textCounter._text.enabled = true;
                // A new high score moves the panel once counting finishes, using the counter's
                // duration.
                if (Game.playerScores.isNewHighScore)
                    Invoke("moveScoresPanel", textCounter.duration);
            }
        }
        else
        {
            textCounter._text.fontSize = 60;
            textCounter._text.text = STRING.Get(StringIDs.tutorial_completed.ToString());
            textCounter._text.enabled = true;
        }

        yield return new WaitForSeconds(1f * animationSequenceSpeed);
        _okButton.gameObject.SetActive(true);
        if (level.getConfig().name != "-1")
        {
            yield return new WaitForSeconds(1f * animationSequenceSpeed);
            _replayButton.gameObject.SetActive(true);
        }

        _speedUpButton.gameObject.SetActive(false);
    }

    private void moveScoresPanel()
    {
        scoreTextAnimator.SetTrigger("score");
    }

    #region OnEvent

    private void OnOkClick()
    {
        if (_callbackOk != null)
            _callbackOk();

        Hide(false);
    }

    /// <summary>
    /// Clear level information windows panels from previous level prefabs
    /// </summary>
    private void clearWindow()
    {
        foreach (Transform item in levelInfoImageHolder)
        {
            Destroy(item.gameObject);
        }

        foreach (Transform item in levelInfoQuestHolder)
        {
            Destroy(item.gameObject);
        }
    }
    #endregion
}
