/*
 * Builds the scrollable level map. Once game data loads, it spawns one button per config entry
 * from index 1 to Length-2, placed at positions read from the config, then targets the
 * current-level frame and centers the map on the current level. Every scroll change re-pins the
 * background's vertical offset for the screen aspect and moves the chapter container along with
 * it. Refresh updates the buttons, retargets the frame and records the camera's horizontal world
 * edges, which Update uses to auto-scroll a newly reached level into view. Save writes the
 * buttons' current positions back into the levels config as JSON.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;

public class UIWindowMap : UIWindow {
    [SerializeField] private UIButtonLevel _levelPrefab;
    [SerializeField] private RectTransform _backgroundContainer;
    [SerializeField] private ScrollRect _scroll;

    [SerializeField] private RectTransform chapterContainer;
    [SerializeField] private UICurrentLevel _currentLevelFrame;
    /// <summary>
    /// Filled once in OnDataLoaded. Index k holds the button for levels[k+1], and currentMapLevel
    /// is used directly as an index into this list.
    /// </summary>
    private List<UIButtonLevel> _levelButtons = new List<UIButtonLevel>();

    public UICurrentLevel currentLevelFrame {
        get { return _currentLevelFrame; }
    }

    public Transform getChapterContrainer()
    {
        return chapterContainer;
    }

    /// <summary>
    /// World-space x of the camera's left edge (x) and right edge (y), set at the end of Refresh;
    /// auto-scrolling compares button positions against y.
    /// </summary>
    private Vector2 screenHorizontalBorder;
    private float scrollSpeed = 25;
    /// <summary>
    /// Set when a newly reached level's button sits near or past the right edge. Update then
    /// scrolls every frame until it is back inside, and any touch during a scroll change clears it.
    /// </summary>
    private bool isScrolling = false;
    /// <summary>
    /// World units taken off the right edge, so a button counts as off screen slightly before it
    /// crosses it.
    /// </summary>
    private const float SCROLL_LIMIT = 2;

    protected override void OnInitialize() {
        base.OnInitialize();

        // Reapplies the vertical offset on every scroll change so only the horizontal position
        // moves. The chapter container is then snapped to the background so the buttons stay
        // aligned with it.
        _scroll.onValueChanged.AddListener((pos) => {
            if (Input.touchCount > 0)
            {
                isScrolling = false;
            }

            // Aspect-dependent vertical offsets: -75 for 16:9, -175 for the iPhoneX ratio and 0
            // otherwise, the same values centerMap uses.
            var offset = 0;
            if (Game.GetScreenAspect() == ScreenAspects.ratio_16x9)
            {
                 offset = -75;
            }
            else if (Game.GetScreenAspect() == ScreenAspects.ratio_iPhoneX)
            {
                offset = -175;
            }

            _backgroundContainer.anchoredPosition = new Vector2(_backgroundContainer.anchoredPosition.x, offset);
            chapterContainer.transform.position = _backgroundContainer.position;
        });

        // Buttons and centering wait for game data, because the button layout comes from config
        // and the current level comes from save data.
        Game.DataLoaded += OnDataLoaded;
    }

    private void OnDataLoaded() {
        // This guard stops repeated DataLoaded events from spawning duplicate buttons; later loads
        // only reset the frame, refresh and recenter.
        if (_levelButtons.Count == 0) {
            // Covers config indices 1 through Length-2; for example, 12 entries give buttons for
            // indices 1 to 10, which makes 10 buttons.
            for (int i=1,n = Config<LevelsConfig>.instance.levels.Length - 1; i<n; i++) {
            
                LevelConfig levelConfig = Config<LevelsConfig>.instance.levels[i];
                // Passing false for worldPositionStays puts the prefab in the container's local
                // space before its anchored position is set.
                UIButtonLevel levelButton = Instantiate(_levelPrefab, chapterContainer, false);
                levelButton.Init(levelConfig.number);
                RectTransform rt = levelButton.transform as RectTransform;

                if (rt != null) {
                    rt.anchoredPosition = new Vector2(levelConfig.levelPosition.x, levelConfig.levelPosition.y);
                }
              
                _levelButtons.Add(levelButton);
            }
        }
        _currentLevelFrame.ResetTarget();
        Refresh();
        centerMap();
    }

    private void centerMap() {
        // Scrollable range is the background width minus the canvas width; for example, a
        // 3000-wide background on a 1000-wide canvas gives 2000.
        float borders = _backgroundContainer.rect.width;
        float canvasWidth = Game.ui.Canvas.transform.GetComponent<RectTransform>().sizeDelta.x;
        borders = borders - canvasWidth;
        int currentLevelNumber = (int) Game.data.currentMapLevel;
        // A current level past the last button is clamped so the map centers on the final button.
        if (_levelButtons.Count - 1 < currentLevelNumber) {
            currentLevelNumber = _levelButtons.Count - 1;
        }
        UIButtonLevel refButton = _levelButtons[currentLevelNumber];
        RectTransform refButtonTransform = refButton.transform as RectTransform;
        // Fraction of the range needed to bring the button to the canvas center. With button x
        // 1500, canvas 1000 and range 2000, (1500-500)/2000 = 0.5, so the background moves to x =
        // -1000.
        float normalizedDisplacement = (refButtonTransform.anchoredPosition.x - canvasWidth / 2) / borders;
      
        // Aspect is matched on Camera.main to within 0.1 of 19.5:9 or 16:9, which picks the
        // vertical offset -175, -75 or else 0.
        if (Math.Abs(Camera.main.aspect - (19.5f / 9f)) < 0.1f)
        {
            _backgroundContainer.anchoredPosition = new Vector3(-normalizedDisplacement * borders, -175);
        }
        else if (Math.Abs(Camera.main.aspect - (16f / 9f)) < 0.1f)
        {
            _backgroundContainer.anchoredPosition = new Vector3(-normalizedDisplacement * borders, -75);
        } else
        {
            _backgroundContainer.anchoredPosition = new Vector3(-normalizedDisplacement * borders, 0);
        }

        // After the direct move, the scroll rect's normalized position is clamped to 0..1 and the
        // chapter container is re-aligned.
        _scroll.horizontalNormalizedPosition = Mathf.Clamp01(_scroll.horizontalNormalizedPosition);
        chapterContainer.transform.position = _backgroundContainer.position;
    }

    /// <summary>
    /// Copies each button's anchored position into the config entry whose number matches (First
    /// throws if none does), then overwrites the text file with the whole config serialized as
    /// JSON.
    /// </summary>
    public void Save() {
        foreach (var levelButton in _levelButtons) {
            LevelConfig levelConfig = Config<LevelsConfig>.instance.levels.First(x => x.number == levelButton.levelNumber);
            levelConfig.levelPosition = new jsonVector2(((RectTransform) levelButton.transform).anchoredPosition);
        }
        string path = "Assets/Resources/LevelsConfig.txt";
        System.IO.StreamWriter file = System.IO.File.CreateText(path);
        file.WriteLine(Newtonsoft.Json.JsonConvert.SerializeObject(Config<LevelsConfig>.instance));
        file.Close();
    }

    protected override void OnShowing() {

        Refresh();
    }


    /// <summary>
    /// Targets the current-level frame: the frame is hidden when the current level equals
    /// levels.Length - 2; otherwise it gets the clamped button, with true for a new level and false
    /// otherwise.
    /// </summary>
    public void RefreshButtonPosition()
    {
       
        if ((int)Game.data.currentMapLevel == Config<LevelsConfig>.instance.levels.Length - 2)
        {
            _currentLevelFrame.gameObject.SetActive(false);

            return;
        }

        int currentLevelNumber = (int)Game.data.currentMapLevel;
        if (_levelButtons.Count - 1 < currentLevelNumber)
        {
            currentLevelNumber = _levelButtons.Count - 1;
        }


        if (Game.TrueLevelManager.isNewlevel)
        {
            _currentLevelFrame.SetTargetButton(_levelButtons[currentLevelNumber], true);

            if ((int)Game.data.currentMapLevel < _levelButtons.Count)
            {
                // Starts the auto-scroll only when the new level's button is within SCROLL_LIMIT
                // of, or past, the right edge. Refresh calls this method before updating
                // screenHorizontalBorder, so the check uses the previous edges.
                if (_levelButtons[(int)Game.data.currentMapLevel].gameObject.transform.position.x > screenHorizontalBorder.y - SCROLL_LIMIT && !isScrolling)
                {
                    isScrolling = true;
                }
            }

        }
        else
        {
            _currentLevelFrame.SetTargetButton(_levelButtons[currentLevelNumber], false);
        }

    }

    /// <summary>
    /// While auto-scrolling, each frame moves the background left by scrollSpeed (25) until the
    /// current level's button is inside the right edge minus SCROLL_LIMIT; when not scrolling it
    /// returns before base.Update.
    /// </summary>
    protected override void Update()
    {
        if (!isScrolling)
        {
            return;
        }

        base.Update();

        if (_levelButtons[(int)Game.data.currentMapLevel].gameObject.transform.position.x > screenHorizontalBorder.y - SCROLL_LIMIT)
        {
            _backgroundContainer.anchoredPosition -= new Vector2(scrollSpeed, 0);
            chapterContainer.transform.position = _backgroundContainer.position;
        }
        else
        {
            isScrolling = false;
        }
    }

    public void Refresh() {
        // Nothing runs before save data exists.
        if (Game.data == null) {
            return;
        }
        foreach(UIButtonLevel button in _levelButtons) {
            button.Refresh();
        }

        RefreshButtonPosition();

        
        // Viewport corners (0,0,0) and (1,1,1) map to the camera's left and right world x.
        screenHorizontalBorder = new Vector2(
            Game.ui.Camera.ViewportToWorldPoint(Vector3.zero).x,
            Game.ui.Camera.ViewportToWorldPoint(Vector3.one).x
        );
    }
}
