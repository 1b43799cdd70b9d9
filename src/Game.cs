/*
 * Game keeps one MonoBehaviour instance, set in Awake, and exposes its components and the
 * registered managers through static properties, so none of them can be read before Awake. Startup
 * runs RegisterManagers, which stores the ManagersRegister and calls the parameterless InitGame.
 * That initializes child components and starts an API level request, and CheckRequest waits on the
 * request to choose online or offline mode before InitGame(GameData) builds the player state.
 * GameRecordsStorage persists a timestamp-ordered queue of GameRecords, which Send fills and
 * drains through the API. Per-frame camera scaling, animator pausing and app pause or focus
 * handling sit on top.
 */
using Facebook.Unity;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Queue of GameRecords stored as one JSON string under "records_location"; every change is written
/// back at once, so queued records survive restarts until FlushRecords sends them.
/// </summary>
public class GameRecordsStorage
{
    private List<GameRecord> _records;
    /// <summary>
    /// If deserializing the stored string yields null, an empty list with capacity 150 is used, so
    /// later calls never meet a null list.
    /// </summary>
    public GameRecordsStorage()
    {
        Load();
        if (_records == null)
        {
            _records = new List<GameRecord>(150);
        }
    }

    public bool hasRecords()
    {
        return !(_records.Count == 0);
    }

    public void Save()
    {
        // The whole list is serialized and rewritten on each save, so the cost grows with the
        // number of queued records.
        ObscuredPrefs.SetString("records_location", Wrap(_records));
    }

    public void Load()
    {
        _records = Unwrap(loadRecords());
    }

    private string Wrap(List<GameRecord> records)
    {
        return JsonConvert.SerializeObject(records);
    }

    private List<GameRecord> Unwrap(string str)
    {
        return JsonConvert.DeserializeObject<List<GameRecord>>(str);
    }

    private string loadRecords()
    {
        return ObscuredPrefs.GetString("records_location");
    }

    /// <summary>
    /// Adds the record, re-sorts ascending by timestamp and saves; OrderBy is stable, so records
    /// with equal timestamps keep their insertion order, and a record pushed back after a failed
    /// send returns to its timestamp slot.
    /// </summary>
    public void Push(GameRecord gr)
    {
        _records.Add(gr);
        _records = _records.OrderBy(x => x.timestamp).ToList();
        Save();
    }

    /// <summary>
    /// Returns the oldest record and removes it from storage before it is sent, e.g. timestamps 30,
    /// 10, 20 give back the record with 10; an empty queue returns null and still saves.
    /// </summary>
    public GameRecord Pop()
    {
        if (_records.Count > 0)
        {
            _records = _records.OrderBy(x => x.timestamp).ToList();
            var gr = _records.First();
            _records.Remove(gr);
            Save();
            return gr;
        }
        Save();
        return null;
    }


}

public class Game : MonoBehaviour
{
    public const int None = 10001;
    public const int LivesRecovered = 20002;
    public const int DailySupply = 30003;
    public const int Supply = 40004;

    // player's aircraft appears higher than this amount to spawn a super plane with 100% probability chance
    public const float towerHPSuperPlaneThreshold = 0.75f;

    // probability chance of superplane spawn
    public const float superPlaneProbabilitySpawn = 1f;

	public const float coinsAnimationDelay = 0.5f;

    public const string BASE_URL = "https://forms.example/formResponse";
    public const bool IsEndlessModeSimulated = false;


    /// <summary>
    /// Raised by the speed setter with the clamped value, not the value that was assigned.
    /// </summary>
    public static Action<float> SpeedChanged;
    public static bool playMode = false;
    /// <summary>
    /// awoken is set in Awake, DataIsReady once InitGame stores GameData, and componentsInited at
    /// the end of InitComponents; together they show how far startup has got.
    /// </summary>
    public static bool awoken = false;
    public static bool DataIsReady = false;
    public static bool componentsInited = false;
    public static string language = null;

    /// <summary>
    /// Raised at the end of each InitGame(GameData), including reruns through UpdateGameData, after
    /// player, coins, scores and ranks have been rebuilt.
    /// </summary>
    public static event VoidDelegate DataLoaded;

    /// <summary>
    /// Update divides this by the screen aspect so the visible width stays 30 units: at 16:9 the
    /// orthographic size is 15 / 1.778 ≈ 8.44, a half height of 8.44 times 1.778 wide on each side.
    /// </summary>
    private const float ORTHOGRAPHIC_SIZE = 15f;

    /// <summary>
    /// Every static accessor reads through this field, so it throws NullReferenceException until
    /// Awake has run; manager accessors also need RegisterManagers, and player-state accessors need
    /// InitGame(GameData).
    /// </summary>
    private static Game _instance;

    private ActiveEquipment _activeEquipment;
    private UpgradesInfo _upgradesInfo;
    private TrueAircraftSpawner _aircraftSpawner;
    private AnalyticsHelper _analyticsHelper;
    private Shop _shop;

    [SerializeField]
    private GameObject _background;
    private EventSystem _eventSystem;
    private FacebookClient _facebookClient;
    private GameData _gameData;
    private Sound _sound;

    [SerializeField]
    private Camera _mainCamera;
    private Player _player;
    [SerializeField]
    private PlayerBase _playerBase;
    private PlayerCoins _playerCoins;
    private PlayerInput _playerInput;
    private PlayerUpgradePoints _playerUpgradePoints;

    private SlotConfigurator _slotConfigurator;
    private GameRecordsStorage _gameRecordsStorage;

    private PlayerScores _playerScores;
    private PlayerEndlessScores _playerEndlessScores;

    private ManagersRegister _managersRegister;
    /// <summary>
    /// Holds each paused Animator's speed so SetPause(false) can restore it.
    /// </summary>
    private static Dictionary<Animator, float> _animators = new Dictionary<Animator, float>();
    private static Dictionary<ParticleSystem, bool> _particles = new Dictionary<ParticleSystem, bool>();
    public static Vector3 backgroundScale { get; private set; }

    public static Camera mainCamera { get { return _instance._mainCamera; } }
    public static bool pause { get; private set; }

    public static ActiveEquipment ActiveEquipment { get { return _instance._activeEquipment; } }
    public static UpgradesInfo upgradesInfo { get { return _instance._upgradesInfo; } }
    public static Sound sound { get { return _instance._sound; } }
    public static TrueAircraftSpawner AircraftSpawner { get { return _instance._aircraftSpawner; } }
    public static QuestManager QuestManager { get { return _instance._managersRegister.questManager; } }
    public static TrueLevelManager TrueLevelManager { get { return _instance._managersRegister.trueLevelManager; } }
    public static RanksManager ranksManager { get { return _instance._managersRegister.RanksManager; } }
    public static WindowManager ui { get { return _instance._managersRegister.windowManager; } }
    public static NotificationManager notificationManager { get { return _instance._managersRegister.notificationManager; } }

    public static Player player { get { return _instance._player; } }
    public static PlayerInput playerInput { get { return _instance._playerInput; } }
    public static PlayerUpgradePoints playerUpgradePoints { get { return _instance._playerUpgradePoints; } }

    public static SlotConfigurator slotConfigurator { get { return _instance._slotConfigurator; } }
    public static GameRecordsStorage gameRecordsStorage { get { return _instance._gameRecordsStorage; } }
    public static PlayerCoins playerCoins { get { return _instance._playerCoins; } }
    public static PlayerBase playerBase { get { return _instance._playerBase; } }
    public static EventSystem eventSystem { get { return _instance._eventSystem; } }
    public static FacebookClient facebookClient { get { return _instance._facebookClient; } }
    /// <summary>
    /// A null sprite hides the background object; any other sprite shows it and replaces the
    /// SpriteRenderer's sprite.
    /// </summary>
    public static Sprite background
    {
        set
        {
            if (value != null)
            {
                _instance._background.SetActive(true);
                _instance._background.GetComponent<SpriteRenderer>().sprite = value;
            }
            else
            {
                _instance._background.SetActive(false);
            }
        }
    }
    public static GameObject backgroundGO { get { return _instance._background; } }

    public static GameData data { get { return _instance._gameData; } }

    public static PlayerScores playerScores { get { return _instance._playerScores; } }
    public static PlayerEndlessScores playerEndlessScores { get { return _instance._playerEndlessScores; } }
    public static AnalyticsHelper analyticsHelper { get { return _instance._analyticsHelper; } }

    public static bool offlineInit { get { return _instance._offlineInit; } set { _instance._offlineInit = value; } }
    /// <summary>
    /// Starts true, so SaveProgress and FlushRecords stay away from the API until CheckRequest
    /// chooses online mode.
    /// </summary>
    bool _offlineInit = true;
    public static Shop shop { get { return _instance._shop; } }

    [SerializeField, Range(0, 4)]
    float _speed = 1;
    public static float speed
    {
        get
        {
            return _instance._speed;
        }
        set
        {
            // Clamps to 0..1: assigning 2 stores 1 and assigning -0.5 stores 0.
            _instance._speed = Mathf.Clamp(value, 0f, 1f);
            if (SpeedChanged != null)
            {
                SpeedChanged(_instance._speed);
            }
        }
    }

    public static string GetDownloadFolder()
    {
        // Removes every "Android" from the path and keeps the part before the first "//":
        // "/storage/emulated/0/Android/data/pkg/files" becomes
        // "/storage/emulated/0//data/pkg/files", splits to "/storage/emulated/0", and returns
        // "/storage/emulated/0/Download".
        string[] splitting = Application.persistentDataPath.Replace("Android", string.Empty).Split(new string[] { "//" }, StringSplitOptions.None);
        return splitting[0] + "/Download";
    }

    public static bool Override()
    {
        return false;
    }

    private void OfflineInit()
    {
        // The flag is set before InitGame so that the SaveProgress call at its end already knows
        // whether to upload.
        offlineInit = true;
        InitGame(GameData.Load());
    }

    private void OnlineInit()
    {
        offlineInit = false;

        InitGame(GameData.Load());
    }

    /// <summary>
    /// The first instance becomes _instance and later copies destroy their GameObject; awoken is
    /// still set for a copy, since Destroy only takes effect at the end of the frame.
    /// </summary>
    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        else if (_instance != this)
        {
            Destroy(gameObject);
        }
        awoken = true;
    }

    /// <summary>
    /// Needs _managersRegister set, since InitComponents registers analytics managers from it;
    /// components are initialized here because InitGame(GameData) later uses _activeEquipment and
    /// the UI.
    /// </summary>
    static void InitGame()
    {
        _instance.InitComponents();

        RequestCall<APILevel> apiLevelCall = API.instance.GETAPILevel().Execute();

        Application.targetFrameRate = 60;

        // The login event goes out before online or offline mode is known.
        analyticsHelper.SendEvent(new AnalyticsEvent("login"));
        _instance.StartCoroutine(_instance.CheckRequest(apiLevelCall));

    }

    /// <summary>
    /// Waits for the end of the frame and then goes straight to offline mode without the API check.
    /// </summary>
    public IEnumerator OfflineRoutine()
    {
        yield return new WaitForEndOfFrame();

        OfflineInit();
    }


    /// <summary>
    /// Polls once per frame until the call completes; a failed call or an API flagged invalid both
    /// choose offline mode, and Send runs only afterwards because _gameRecordsStorage is created
    /// inside InitGame(GameData).
    /// </summary>
    public IEnumerator CheckRequest<T>(RequestCall<T> call) where T : class
    {
        while (!call.IsComplete)
            yield return null;

        if (!call.IsSuccess)
        {
            OfflineInit();
        }
        else
        {
            if (API.instance.API_IS_VALID)
            {
                OnlineInit();
            }
            else
            {
                OfflineInit();
            }
        }

        Game.Send();
    }

    /// <summary>
    /// Turns zero into an empty string so the form field is sent blank: 0 gives "" and 5 gives "5".
    /// </summary>
    string I2S(int val)
    {
        if (val == 0)
        {
            return string.Empty;
        }
        return val.ToString();
    }

    /// <summary>
    /// Builds a form from the record: common fields always, running totals only when the matching
    /// change is non-zero, then per-type fields; an unknown type logs an error and is still posted.
    /// </summary>
    IEnumerator Post(GameRecord record)
    {
        WWWForm form = new WWWForm();
        form.AddField("entry.1311640597", record.levelNumber);
        form.AddField("entry.2103831708", record.deviceId);
        form.AddField("entry.1778604493", record.action);
        form.AddField("entry.1716590055", record.ranks);
        form.AddField("entry.1599800388", record.stars);


        if (record.coins != 0)
            form.AddField("entry.1899942333", record.totalCoins);
        if (record.upgradePoints != 0)
            form.AddField("entry.1678673374", record.totalUpgrades);

        switch (record.type)
        {
            case GameRecordType.LevelEnd:
                form.AddField("entry.1467731179", I2S(record.coins));
                form.AddField("entry.1870671129", I2S(record.upgradePoints));
                form.AddField("entry.1089075218", I2S(record.rocket1));
                form.AddField("entry.1961060404", I2S(record.rocket2));
                form.AddField("entry.221447590", I2S(record.emp));
                break;
            case GameRecordType.SpendCoins:
                form.AddField("entry.1467731179", I2S(record.coins));
                break;

            case GameRecordType.SpendUpgradePoints:
                form.AddField("entry.1870671129", I2S(record.upgradePoints));
                break;
            case GameRecordType.inAppPurchase:
                form.AddField("entry.1467731179", I2S(record.coins));
                break;
            case GameRecordType.SupplyCrates:
                form.AddField("entry.1467731179", I2S(record.coins));
                form.AddField("entry.1870671129", I2S(record.upgradePoints));
                form.AddField("entry.1089075218", I2S(record.rocket1));
                form.AddField("entry.1961060404", I2S(record.rocket2));
                break;
            case GameRecordType.PurchaseLifes:
                form.AddField("entry.1467731179", I2S(record.coins));
                break;
            case GameRecordType.InsufficientFunds:
                form.AddField("entry.1467731179", I2S(record.coins));
                form.AddField("entry.1870671129", I2S(record.upgradePoints));
                break;
            default:
                Debug.LogError("unexpected data");
                break;
        }

        byte[] rawData = form.data;
        WWW www = new WWW(BASE_URL, rawData);
        // Waits until the upload finishes; the response is not read.
        yield return www;
    }

    /// <summary>
    /// Pops the oldest record until the queue is empty; online, each record is sent and awaited,
    /// and on error it is pushed back and the flush stops so a later Send retries; while
    /// offlineInit is true nothing is sent and the loop just empties the queue.
    /// </summary>
    IEnumerator FlushRecords()
    {
        while (_gameRecordsStorage.hasRecords())
        {
            var grToSend = _gameRecordsStorage.Pop();
            if (_offlineInit == false)
            {
                var request = API.instance.putGameRecord(grToSend).Execute();
                while (!request.IsComplete)
                    yield return null;

                if (request.HasError)
                {
                    _gameRecordsStorage.Push(grToSend);
                    yield break;
                }
            }
        }
    }


    public static void Send()
    {
        Send(null);
    }
    /// <summary>
    /// A non-null record is saved right away; flushing starts only on a local-area connection such
    /// as Wi-Fi, so on mobile data records stay queued.
    /// </summary>
    public static void Send(GameRecord gr)
    {
        if (gr != null)
        {
            _instance._gameRecordsStorage.Push(gr);
        }

        if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
            _instance.StartCoroutine(_instance.FlushRecords());
    }


    /// <summary>
    /// Order matters: translations go into STRING before LocalizationData.Init, and analytics come
    /// from _managersRegister; GetComponentInChildren with true also finds inactive children, while
    /// the FacebookClient lookup without it finds only active ones.
    /// </summary>
    private void InitComponents()
    {
        _eventSystem = GetComponentInChildren<EventSystem>(true);
        _eventSystem.gameObject.SetActive(true);
        _instance._sound = GetComponentInChildren<Sound>(true);
        _instance._sound.Init();

        _shop = gameObject.AddComponent<Shop>();

        TextAsset translationsFile = Resources.Load("translations") as TextAsset;
        if(translationsFile != null)
        {
            Translations translations = JsonConvert.DeserializeObject<Translations>(translationsFile.text);
            STRING.Initialize(translations);
        }
        else
        {
            // A missing translations file is only logged and startup continues.
            Debug.LogError("Translations file not found");
        }

        LocalizationData.Init();

        _analyticsHelper = new AnalyticsHelper();
        _analyticsHelper.RegisterAnalytics(_managersRegister.appsFlyerAnalyticsManager);
        _analyticsHelper.RegisterAnalytics(_managersRegister.unityAnalyticsManager);
        _analyticsHelper.RegisterAnalytics(_managersRegister.facebookAnalyticsManager);

        GetComponentInChildren<UpgradeFactory>(true).Init();

        _activeEquipment = new ActiveEquipment(GetComponentInChildren<ModulesHolder>(true));
        _upgradesInfo = new UpgradesInfo();
        _playerBase.Init();
        _playerInput = GetComponentInChildren<PlayerInput>(true);
        _playerInput.Init();

        _aircraftSpawner = GetComponentInChildren<TrueAircraftSpawner>(true);

        this._managersRegister.questManager.Init();

        _facebookClient = GetComponentInChildren<FacebookClient>();
        _facebookClient.Init();

        componentsInited = true;
    }

    /// <summary>
    /// Must be called after Awake, because it writes through _instance.
    /// </summary>
    public static void RegisterManagers(ManagersRegister mr)
    {
        _instance._managersRegister = mr;
        InitGame();
    }

    /// <summary>
    /// Saves the given data, marks it ready and rebuilds the player objects from it; ui.armory
    /// needs the managers registered first, and a new GameRecordsStorage reloads the queue from
    /// prefs, so queued records carry over.
    /// </summary>
    private void InitGame(GameData gameData)
    {
        _gameData = gameData;

        _gameData.Save();
        DataIsReady = true;

        UnlockManager.setUnlock(UnlockList.Unlock01);

        _slotConfigurator = ui.armory.slotConfigurator;
        _activeEquipment.RefreshWeapons();

        _player = new Player();

        _playerUpgradePoints = new PlayerUpgradePoints((int)_gameData.upgradePoints);
		_gameRecordsStorage = new GameRecordsStorage();
        _playerCoins = new PlayerCoins((int)_gameData.coins);
        _playerScores = new PlayerScores((int)data.kills);
        _playerEndlessScores = new PlayerEndlessScores();
        // Both spending and gaining coins play the purchase sound; the handlers belong to the
        // PlayerCoins created just above, which is replaced on every rerun.
        playerCoins.OnSpent += delta => _instance._sound.PlaySound(TapSfxType.UIPurchase);
        playerCoins.OnAdded += delta => _instance._sound.PlaySound(TapSfxType.UIPurchase);

        initIgnoreAnimation();

        // Ranks
        _managersRegister.RanksManager = new RanksManager();

        // Events
        if (DataLoaded != null)
        {
            DataLoaded();
        }

        upgradesInfo.RefreshUpgrades();
        SaveProgress();
    }

    /// <summary>
    /// GameObject names whose Animators SetPause leaves running; matched against the exact name.
    /// </summary>
    private void initIgnoreAnimation()
    {
        IgnoreAnimationsList = new List<string>();
        IgnoreAnimationsList.Add("Story content");
        IgnoreAnimationsList.Add("button - get more coins");
    }

    private static List<string> IgnoreAnimationsList = null;

    void Update()
    {
        // On Android the Escape key confirms through a popup and then moves the app to the
        // background instead of quitting; other platforms quit at once.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                ui.popupOkNo.Show(STRING.Get(StringIDs.quit.ToString()), STRING.Get(StringIDs.quit_the_game.ToString()), () => {
                    using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                    using (AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                    {
                        activity.Call<bool>("moveTaskToBack", true);
                    }
                }, null);
            }
            else
            {
                Application.Quit();
            }
        }

        // Nothing below runs until InitGame(GameData) has created the player.
        if (player == null)
            return;
        player.Update(Time.deltaTime);

        ui.armory.SetMapMode(false);

        float screenAspect = (float)Screen.width / Screen.height;
        _mainCamera.orthographicSize = ORTHOGRAPHIC_SIZE / screenAspect;
        _managersRegister.windowManager.Camera.orthographicSize = ORTHOGRAPHIC_SIZE / screenAspect;

        // Anything classed as 4:3 gets scale 1.48, 16:9 and iPhoneX get 1.1.
        float scaleMod = GetScreenAspect() == ScreenAspects.ratio_4x3 ? 1.48f : 1.1f;

        backgroundScale = new Vector3(scaleMod, scaleMod, 1f);

        // Assigns only when the scale changes, though the value is recomputed each frame.
        if (_background.transform.localScale != backgroundScale)
        {
            _background.transform.localScale = backgroundScale;
        }
    }

    /// <summary>
    /// Matches within 0.1 of 16/9 ≈ 1.778 or 13/6 ≈ 2.167, else 4:3: an aspect of 2.0 is 0.222 and
    /// 0.167 away, so it falls through to 4:3, and so does 1.6.
    /// </summary>
    public static ScreenAspects GetScreenAspect()
    {
        if (Math.Abs(mainCamera.aspect - 16.0f / 9.0f) < 0.1f)
        {
            return ScreenAspects.ratio_16x9;
        }
        if (Math.Abs(mainCamera.aspect - 13.0f / 6.0f) < 0.1f)
        {
            return ScreenAspects.ratio_iPhoneX;
        }

        return ScreenAspects.ratio_4x3;
    }

    [ContextMenu("remove 1 life")]
    void RemoveLife()
    {
        player.RemoveLife();
    }

    public static void ShakeScreen(System.Action callback)
    {
        _instance.StartCoroutine(_instance.ShakeScreenCoroutine(callback));
    }

    /// <summary>
    /// Needs a CameraShaker on the main camera; WaitForSeconds uses scaled time, so Time.timeScale
    /// stretches or shortens the shake before the callback runs.
    /// </summary>
    IEnumerator ShakeScreenCoroutine(System.Action callback)
    {
        CameraShaker shaker = _mainCamera.GetComponent<CameraShaker>();
        shaker.enabled = true;

        yield return new WaitForSeconds(shaker.shakeDuration);
        shaker.enabled = false;

        if(callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Always saves locally; online, it also uploads the data and writes the Id the server returns
    /// into the local GameData.
    /// </summary>
    public static void SaveProgress()
    {
        _instance._gameData.Save();

        if (offlineInit == false)
        {
            API.instance.putGameData(data)
                .AddCallback(gd => {
                    _instance._gameData.Id = gd.Id;
                })
                .Execute();
        }
    }

    /// <summary>
    /// Copies the live coin and upgrade amounts into data without saving; call SaveProgress to
    /// persist them.
    /// </summary>
    public static void UpdateResources()
    {
        data.upgradePoints = playerUpgradePoints.Amount;
        data.coins = playerCoins.Amount;
        ui.armoryUpgrade.updateUIModificators();
    }

    /// <summary>
    /// Reruns the whole InitGame with the new data and always returns true.
    /// </summary>
    public static bool UpdateGameData(GameData gd)
    {
        _instance.InitGame(gd);
        return true;
    }

    /// <summary>
    /// Setting the current state again does nothing; pausing zeroes the speed of every active
    /// Animator found, except those on ignored names, after storing its speed, and Animators
    /// created while paused are untouched.
    /// </summary>
    public static void SetPause(bool pauseParam)
    {
        if (pause == pauseParam)
            return;
        pause = pauseParam;
        if (pause)
        {
            _animators.Clear();
            _particles.Clear();

            Animator[] animations = FindObjectsOfType<Animator>();

            for (int i = 0; i < animations.Length; i++)
            {
                bool exclude = IgnoreAnimationsList.Any(t => animations[i].gameObject.name == t);

                // skip pausing if game object name exists in ignore list
                if (exclude)
                {
                    continue;
                }

                _animators.Add(animations[i], animations[i].speed);
                animations[i].speed = 0;

            }
        }
        else
        {        
            foreach (KeyValuePair<Animator, float> kvp in _animators)
            {
                // Animators destroyed while paused compare equal to null in Unity and are skipped.
                if (kvp.Key != null)
                {
                    kvp.Key.speed = kvp.Value;
                }
            }
        }
    }
	
	/// <summary>
	/// True only when OnApplicationPause paused the game, so checkLives resumes only a pause it
	/// caused.
	/// </summary>
	bool hasPausedTheGame = false;
    Coroutine checkLivesC = null;
    Coroutine checkIAPC = null;

    /// <summary>
    /// On resume only the purchase check restarts; on pause the current lives are stored under
    /// "hearts", and gameplay pauses unless the map is showing or the game is already paused.
    /// </summary>
    void OnApplicationPause(bool isPause)
    {
        if (!isPause)
        {
            if (checkIAPC != null)
            {
                StopCoroutine(checkIAPC);
                checkIAPC = null;
            }
            checkIAPC = StartCoroutine(checkIAP());
            return;
        }
        PlayerPrefs.SetInt("hearts", data.lives);
        if (!ui.map.isVisible && !pause)
            SetPause(hasPausedTheGame = true);
    }

    /// <summary>
    /// Each focus change restarts both checks, so after rapid changes only the latest one runs
    /// after its delay.
    /// </summary>
    void OnApplicationFocus(bool hasFocus)
    {
        if (checkLivesC != null)
        {
            StopCoroutine(checkLivesC);
            checkLivesC = null;
        }
        checkLivesC = StartCoroutine(checkLives(hasFocus));
        if (checkIAPC != null)
        {
            StopCoroutine(checkIAPC);
            checkIAPC = null;
        }
        checkIAPC = StartCoroutine(checkIAP());
    }

    /// <summary>
    /// One second later: lost focus does nothing; on the map, if stored hearts were below max and
    /// lives are now full (e.g. 3 stored, 5 of 5 now), the hearts animate and the stored value is
    /// updated; otherwise a pause made by OnApplicationPause is lifted.
    /// </summary>
    IEnumerator checkLives(bool hasFocus)
    {
        yield return new WaitForSeconds(1);

        if (!hasFocus)
        {

        }
        else if (ui.map.isVisible)
        {
            if (PlayerPrefs.GetInt("hearts") < GameData.MaxLives && data.lives == GameData.MaxLives)
            {
                ui.resources.uiLivesPanel.animateAllHearts();
                PlayerPrefs.SetInt("hearts", data.lives);
            }
        }
        else if (hasPausedTheGame)
        {
            SetPause(hasPausedTheGame = false);
        }

    }

    /// <summary>
    /// Half a second later, a "HAS_PURCHASED_COINS" flag of 1 plays the coin animation and is reset
    /// to 0, so each purchase animates once.
    /// </summary>
    IEnumerator checkIAP()
    {
        yield return new WaitForSeconds((float)0.5);
        if (PlayerPrefs.GetInt("HAS_PURCHASED_COINS") == 1)
        {
            Game.ui.resources.animateCoinsIAP();
            PlayerPrefs.SetInt("HAS_PURCHASED_COINS", 0);
        }
    }


    /// <summary>
    /// The last caller passed to debug; a header line is written only when the caller changes.
    /// </summary>
    static object debugCaller = null;

    /// <summary>
    /// Shows the debug panel if hidden, then appends the message; callers are compared by
    /// reference, so debug("a", x) then debug("b", x) give one "-----" header followed by both
    /// lines.
    /// </summary>
    public static void debug(string message, object caller)
    {
        if (!Game.ui.main.debugText.transform.parent.gameObject.activeSelf)
            Game.ui.main.debugText.transform.parent.gameObject.SetActive(true);
        if (debugCaller != caller)
        {
            debugCaller = caller;
            Game.ui.main.debugText.text += "-----" + debugCaller + "\n";
        }

        Game.ui.main.debugText.text += message + "\n";
    }
}
