/*
 * Boots the game and shows loading progress. Awake replaces any earlier preloader, initializes
 * every config and keeps this object across scene loads. Start sets the language, initializes the
 * Facebook SDK, waits for the API instance to set up RestSharp, then loads the "demo" scene
 * asynchronously while LoadingProgress runs in parallel. Once the scene is loaded and Game is
 * awoken, it registers managers and gives the window manager this object's camera and canvas. When
 * the bar finishes, LoadingProgress either opens the main window or starts the tutorial, depending
 * on the first-launch flag, and then hides the preloader.
 */
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIWindowPreloader : UIWindow
{
	public static UIWindowPreloader    instance                     { get; private set; }

	[SerializeField] private Slider    _loadingProgresSlider        = null;
	[SerializeField] private Text      _labelLoadingPercentage      = null;
	[SerializeField] private Camera    _uiCamera                    = null;
	[SerializeField] private Canvas    _uiCanvas                    = null;

	public static bool IsFirstLaunch { get; private set; }
	
	/// <summary>
	/// Clears the first-launch flag both in memory and in PlayerPrefs, so the next Start reads 0
	/// and the tutorial is skipped.
	/// </summary>
	public static void UpdateFirstLaunch()
	{
		IsFirstLaunch = false;
		PlayerPrefs.SetInt("IS_FIRST_LAUNCH", 0);
	}

	private void Awake()
	{
		// The older instance is destroyed at once, before configs load, so that only one
		// persistent preloader survives.
		if(instance != null) DestroyImmediate(instance.gameObject);

		LoadConfigs();

		instance = this;
		DontDestroyOnLoad(gameObject);

		content.SetActive(true);
	}

    private void LoadConfigs()
    {
		RanksConfig.Init();
		LevelsConfig.Init();
		BonusConfigs.Init();
		QuestsConfig.Init();
		EnemiesConfig.Init();
		ModulesConfig.Init();
		WeaponsConfig.Init();
		ShopItemsConfig.Init();
    }

    public static string LocalSystemLanguage
    {
	    get
	    {
		    string result;
		    string language = PlayerPrefs.GetString("language");
		    // A saved "language" preference wins; otherwise German maps to "de" and every other
		    // system language maps to "en".
		    if (!string.IsNullOrEmpty(language)) result = language;
		    else
		    {
			    switch (Application.systemLanguage)
			    {
				    case SystemLanguage.German:
					    result =  "de";
					    break;
				    default:
					    result = "en";
					    break;
			    }
		    }
		    return result;
		}
    }
    
    private IEnumerator Start()
    {
	    Game.language = LocalSystemLanguage;

	    InitPlugins();
		yield return StartCoroutine(PreloadRestSharp());

		// The default of 1 makes a missing key count as a first launch.
		IsFirstLaunch = PlayerPrefs.GetInt("IS_FIRST_LAUNCH", 1) == 1;
	
		StartCoroutine(LoadingProgress());
		AsyncOperation op = SceneManager.LoadSceneAsync("demo");

		while (!op.isDone)
		{
			yield return null;
		}

		while (!Game.awoken)
		{
			yield return null;
		}

		Game.RegisterManagers(ManagersRegister.instance);
		ManagersRegister.instance.windowManager.Init(_uiCamera, _uiCanvas);
		
		// Moving the parent to the last sibling makes it render above the windows the manager has
		// just set up.
		content.transform.parent.SetAsLastSibling();
	}

	private IEnumerator LoadingProgress()
	{
		float timer = 0f;
		float holdTimer = 0f;
		// The bar fills over 2.3 s of counted time; for example, a timer of 1.15 gives a value of
		// 0.5 and shows "50%".
		while (timer < 2.3f)
		{
			_loadingProgresSlider.value = timer / 2.3f;
			_labelLoadingPercentage.text = Mathf.RoundToInt(_loadingProgresSlider.value * 100) + "%";
			
			// The timer freezes while data is not ready past 80% (above 1.84 s), or while the
			// okNoWClose popup is visible once components are initialized.
			if ((!Game.DataIsReady && timer / 2.3f > 0.8f) || (Game.componentsInited == true && Game.ui.okNoWClose.isVisible)) 
			{
			}
			else
			{
				timer += Time.deltaTime;
			}

			yield return null;

			// Once more than 0.9 s has passed, the loop holds about 5 s one time only. holdTimer
			// stays non-zero afterwards, so this never repeats.
			if (timer > 0.9f && holdTimer == 0f)
			{
				while (holdTimer < 5f)
				{
					holdTimer += Time.deltaTime;
					yield return new WaitForEndOfFrame();
				}
			}
		}

		if (!IsFirstLaunch)
		{
			Destroy(Game.ui.tutorial.content.gameObject);
			Destroy(Game.ui.tutorial.gameObject);

			Game.ui.main.Show();
		}
		else
		{
			Game.ui.tutorial.StartTutorial();
			Game.ui.plot.show(null, new Plot(1, "tower sketch", STRING.Get(StringIDs.tutorial_story_line.ToString())));
		}
		

		Hide(true);
	}

	private IEnumerator PreloadRestSharp()
	{
		while(API.instance == null)
			yield return null;
		
		API.instance.InitRestSharp();
	}

	private void InitPlugins()
	{
		if (!FB.IsInitialized)
		{
			FB.Init();
		}
	}

	public void updateProgress()
	{
	}


	protected override void OnHid()
	{
		base.OnHid();
		// The heart animation plays only when this is not a first launch.
		if (Game.player.isAnimateAllHearts && IsFirstLaunch is false)
		{
			Game.ui.resources.uiLivesPanel.animateAllHearts();
		}
	}
}
