/*
 * Base level info window showing a header, a message, a replay warning and the best score for the
 * current level. When completion data is passed, it also adds one image per enemy sprite and one
 * result row per quest. Show removes children left from an earlier showing, opens the window, then
 * fills the texts and spawns the new children. OK hides before running its callback; back runs its
 * callback first and then hides. Subclasses reuse _ok, _okButton and both callbacks, as the
 * endless variant does.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UIWindowLevelInfo : UIWindow
{
    [SerializeField]
    private Text _header;

    [SerializeField]
    private Text _message;

    [SerializeField]
    private Text _withstandText;

    [SerializeField] 
    private GameObject _bestScore;

    [SerializeField] 
    private GameObject _replayWarningText;

    [SerializeField] 
    private Text _bestScoreText;

    [SerializeField] 
    private UIQuestResult questResultPrefab;

    [SerializeField] 
    private Transform levelInfoQuestHolder;

    [SerializeField] 
    protected Text _ok;

    [SerializeField]
    protected Button _okButton;

    [SerializeField]
    protected Action _callbackOk;
    [SerializeField]
    protected Action _callbackNo;

    [SerializeField]
    protected Transform levelInfoImageHolder;

    [SerializeField]
    protected GameObject levelInfoImagePrefab;

    private const float ENEMY_IMAGE_WIDTH = 180f;
    private const float CHOPPER1_IMAGE_WIDTH = 220f;

    protected override void OnInitialize()
    {
        base.OnInitialize();
        _okButton.onClick.AddListener(OnOkClick);
    }

    public void Show(string headerText, string messageText, Action closeOk, Action closeNo, string okText = "OK",
        CompleteLevelData completeLevelInfo = null, UIWindow callerWindowParam = null)
    {
        // The replay warning is visible only when the current level is already completed.
        _replayWarningText.gameObject.SetActive(Game.TrueLevelManager.isCurrentLevelCompleted());
        // The best-score block shows when the count of saved level scores is at least the current
        // level number; level 5 needs 5 or more entries.
        _bestScore.gameObject.SetActive(Game.data.scoresPerLevel.Count >= Game.TrueLevelManager.currentLevel.getConfig().number);

        // The text is set only when an entry matches the current level number; otherwise the
        // earlier text stays.
        if (Game.data.scoresPerLevel.FirstOrDefault(x => x.levelNumber == Game.TrueLevelManager.currentLevel.getConfig().number) != null)
        {
            _bestScoreText.text = STRING.Get(StringIDs.best_score.ToString()) + ": " + Game.data.scoresPerLevel.First(x => x.levelNumber == Game.TrueLevelManager.currentLevel.getConfig().number).scores;
        }
        // Runs before new children are added, so enemy images and quest rows from a previous
        // showing do not pile up.
        clearWindow();

        base.Show(callerWindowParam);
        _header.text = headerText;
        // A null message falls back to the localized enemies label followed by a colon.
        _message.text = (messageText != null) ? messageText : STRING.Get(StringIDs.enemies.ToString()) + ":";
        _ok.text = okText.ToUpper();
        _callbackOk = closeOk;
        _callbackNo = closeNo;

        if (completeLevelInfo != null)
        {
            // This text field may be unassigned, hence the check; a duration of 60 yields the
            // withstand label, 60, then the seconds label.
            if (_withstandText != null)
            {
                _withstandText.text = $"{STRING.Get(StringIDs.withstand.ToString())} {completeLevelInfo.duration} {STRING.Get(StringIDs.second.ToString())}";
            }

            // add level stat enemies name images
            foreach (var sprite in completeLevelInfo.sprites)
            {
                var enemiesImage = Instantiate(levelInfoImagePrefab, levelInfoImageHolder);
                var image = enemiesImage.GetComponent<Image>();
                image.sprite = sprite;
                image.preserveAspect = true;
                // SetNativeSize takes the height from the sprite; only the width is overridden
                // next.
                image.SetNativeSize();
                // Width is fixed per sprite: 220 for the sprite named chopper1, 180 for any other,
                // keeping the native height.
                enemiesImage.GetComponent<RectTransform>().sizeDelta = new Vector2(
                    sprite.name == "chopper1" ? CHOPPER1_IMAGE_WIDTH : ENEMY_IMAGE_WIDTH, 
                    enemiesImage.GetComponent<RectTransform>().sizeDelta.y);
            }
            
            // add quest results
            foreach (var quest in completeLevelInfo.questResults)
            {
                Instantiate(questResultPrefab, levelInfoQuestHolder).initInfo(quest);
            }

            // Forces a layout pass so the new quest rows are measured before the vertical layout
            // group arranges them.
            Canvas.ForceUpdateCanvases();
            levelInfoQuestHolder.GetComponent<VerticalLayoutGroup>().SetLayoutVertical();
        }
    }

    protected void OnOkClick()
    {
        // Hides before the callback runs, the reverse of the back action's order.
        Hide(false);
        if (_callbackOk != null)
        {
            _callbackOk.Invoke();
        }
    }

    protected override void OnBackClick()
    {
        if (_callbackNo != null)
        {
            _callbackNo();
        }
        
        Hide(false);
    }

    protected void clearWindow()
    {
        // Destroys every child under the enemy image holder, then every child under the quest
        // holder.
        foreach (Transform enemy in levelInfoImageHolder)
        {
            Destroy(enemy.gameObject);
        }

        foreach (Transform quest in levelInfoQuestHolder)
        {
            Destroy(quest.gameObject);
        }
    }
}
