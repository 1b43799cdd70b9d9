/*
 * A map button for one level. Init labels it and wires its click either to play the level's
 * pre-story and then open the level info, or to open the level info directly. Refresh shows earned
 * stars from saved data and enables the button only up to one level past the current map level.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


public class UIButtonLevel : MonoBehaviour
{
	[SerializeField] private Button _button;
    [SerializeField] private Text _text;
    [SerializeField] private Image _passedLevel;
    [SerializeField] private GameObject starsHolder;

    public int levelNumber;
    public GameObject[] stars;
	public Button button { get { return _button; } }

    public void Init(int levelNumberParam)
    {
        levelNumber = levelNumberParam;
        _text.text = levelNumber.ToString();

        System.Action showLevelInfo = () =>
        {
            Game.TrueLevelManager.InitLevel(Config<LevelsConfig>.instance.levels.First(x => x.number == levelNumber));
        };

        // This indexes the levels list directly by levelNumber, so a level must exist at that
        // index; showLevelInfo instead looks the level up by its number field.
        System.Action onLevelSelect = Config<LevelsConfig>.instance.levels[levelNumber].preStory != null ?
            () => { Game.ui.plot.show(showLevelInfo, Config<LevelsConfig>.instance.levels[levelNumber].preStory, false, null); } :
            showLevelInfo;

        _button.onClick.AddListener(() =>
        {
            onLevelSelect();
        });

        Refresh();
    }

	private void updateLevelStars()
	{
        // Nothing changes when no stars record exists for this level.
        if (Game.data.starsPerLevel == null || Game.data.starsPerLevel.FirstOrDefault((StarsPerLevel x) => x.levelNumber == levelNumber) == null)
        {
            return;
        }

        _passedLevel.sprite = SpriteHolder.GetSprite("passed level");
        _text.color = Color.white;

        int earnedStars = Game.data.starsPerLevel.First(x => x.levelNumber == levelNumber).stars;

        // With 5 records, the holder shows for levels 1 through 5.
        starsHolder.SetActive(levelNumber <= Game.data.starsPerLevel.Count);

		// Turns on the first earnedStars entries, so the stars array must be at least that long;
		// stars that are already on are never turned off.
		for (var i = 0; i < earnedStars; i++)
		{
            this.stars[i].gameObject.SetActive(true);
		}
	}
	



    public void Refresh()
    {
		updateLevelStars();
        var starsRecord = Game.data.starsPerLevel.FirstOrDefault((StarsPerLevel x) => x.levelNumber == levelNumber);
        if (starsRecord != null)
        {
            starsHolder.SetActive(true);
        }
		// With currentMapLevel 4, buttons up to level 5 are clickable.
		_button.interactable = levelNumber <= Game.data.currentMapLevel + 1;
    }

	[ContextMenu("save map")]
	public void Save()
    {
        Game.ui.map.Save();
    }
}
