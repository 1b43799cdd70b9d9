/*
 * Keeps a field for every window and the UI camera and canvas. Init must run first: it sets the
 * camera, the canvas and the two shared UI materials, then initializes every window beneath this
 * object. visibleBounds does not use these; it reads Game.mainCamera each time it is called.
 */
using UnityEngine;

/// <summary>
/// Holds every window of the game. Init hands over the UI camera and canvas and initializes each
/// window under this object.
/// </summary>
public class WindowManager : MonoBehaviour
{
    /// <summary>
    /// Static, so one pair is shared by every window and replaced on each Init.
    /// </summary>
    public static Material UIGreyscale { get; private set; }
    public static Material UIUnlitTransparent { get; private set; }

    public UIWindowMain main;
    public UIWindowMap map;
    public UIWindowArmory armory;
    public UIWindowArmoryUpgrade armoryUpgrade;
    public UIWindowShop shop;
    public UIWindowResources resources;
    public HUD hud;
    public UIWindowPlot plot;
    public UIWindowSettings settings;
    public UIWindowProfile profile;
    public UIWindowTutorial tutorial;
    public UIWindowUITutorial uiTutorial;
    public UIWindowFreezerTutorial freezerTutorial;
    public UIWindowVictory victoryPopup;
    public UIWindowLosePopup losePopup;
    public UIWindowFatalityPopup fatalityPopup;
    public UIWindowPausePopup pausePopup;
    public UIWindowConfirmExitPopup confirmExitPopup;
    public UIWindowRefillLivesPopup refillLivesPopup;
    public UIWindowGoToShop goToShopPopup;
    public UIWindowPopupOkNo popupOkNo;
    public UIWindowOkNoWClose okNoWClose;
    public UIWindowBonus popupBonus;
    public UIWindowLevelInfo popupLevelInfo;
    public UIWindowTimedLevelInfo popupTimedLevelInfo;
    public UIWindowEndlessLevelInfo popupEndlessLevelInfo;
    public UIWindowEndlessLevelStats endlessStatistics;
    public UIWindowNewEnemyPopup newEnemyPopup;
    public UIWindowNewEntityPreviewPopup newEntityPreviewPopup;
    public UIWindowNewRankPopup newRankPopup;
    public UIWindowRankPopup rankPopup;
    public UIWindowRanks ranksPopup;
    public UIWindowUnlockPopup unlockPopup;
    public UIWindowReview review;

    public Camera Camera { get; private set; }
    public Canvas Canvas { get; private set; }

    /// <summary>
    /// The world area the main camera shows.
    /// </summary>
    public Bounds visibleBounds
    {
        get
        {
            Camera camera = Game.mainCamera;
            // For an orthographic camera the height is twice orthographicSize and the width is
            // height times aspect: size 5 at aspect 1.5 gives 10 by 15, centred on the camera with
            // zero depth.
            float height = camera.orthographicSize * 2f;
            return new Bounds(camera.transform.position, new Vector3(height * camera.aspect, height, 0f));
        }
    }

    public void Init(Camera camera, Canvas canvas)
    {
        Camera = camera;
        Canvas = canvas;
        UIGreyscale = new Material(Shader.Find("UI/Greyscale"));
        UIUnlitTransparent = new Material(Shader.Find("UI/Unlit/Transparent"));

        // Passing true includes inactive windows, so hidden windows are initialized too.
        foreach (UIWindow window in GetComponentsInChildren<UIWindow>(true))
        {
            window.Initialize();
        }
    }
}
