/*
 * Drives the ranks button: a click destroys any pointer made by spawnPointer, resets the button
 * scale to one and opens the ranks popup. The stars counter is shown only when game data has more
 * than one starsPerLevel entry, and its first check waits for the Game.DataLoaded event if data is
 * not loaded yet.
 */
using UnityEngine;
using UnityEngine.UI;

public class RanksButton : MonoBehaviour {

    [SerializeField] Button _ranksButton;
    [SerializeField] Image _nextRank;
    [SerializeField] Text _starsCount;
    [SerializeField] GameObject _pointerPrefab;
    RectTransform _pointer;

    public Text starsCount
    {
        get { return _starsCount; }
    }

    void Awake () {
        _ranksButton.onClick.AddListener (showRanksWindow);

        // Init reads Game.data, so before loading it is deferred to the DataLoaded event.
        if (Game.data == null)
            Game.DataLoaded += Init;
        else
            Init();
    }

    private void showRanksWindow()
    {
        if (_pointer != null)
            Destroy(_pointer.gameObject);

        _ranksButton.GetComponent<RectTransform>().localScale = Vector3.one;

        Game.ui.ranksPopup.Show(null);
    }

    void Init()
    {
        _starsCount.gameObject.SetActive(Game.data.starsPerLevel.Count > 1);
    }

    public void updateNextRankImage()
    {
        // The earned rank value is used directly as the ranks index, so it must stay below
        // ranks.Count.
        _nextRank.sprite = SpriteHolder.GetSprite(Config<RanksConfig>.instance.ranks[(int)Game.data.earnedRanks].name);
    }

    public void displayStars()
    {
        // At the last rank index (e.g. earnedRanks 4 with 5 ranks) the counter keeps its current
        // visibility; the popup fill bar refreshes either way.
        if ((int)Game.data.earnedRanks < Config<RanksConfig>.instance.ranks.Count - 1)
        {
            starsCount.gameObject.SetActive(Game.data.starsPerLevel != null && Game.data.starsPerLevel.Count > 1);
        }

        Game.ui.ranksPopup.refreshFillBar();
    }

    public void spawnPointer()
    {
        _pointer = Instantiate(_pointerPrefab, transform).GetComponent<RectTransform>();
        _pointer.pivot = _pointer.anchorMin = _pointer.anchorMax = new Vector2(1, 0.5f);
        _pointer.anchoredPosition = new Vector2(75, -75);
        _pointer.localRotation = Quaternion.Euler(0, 0, -90);
    }

}
