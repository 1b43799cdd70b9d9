/*
 * Holds scene-assigned references to the game's managers and analytics managers behind read-only
 * properties; RanksManager alone is settable, because Game creates it in code. Awake keeps the
 * first instance in the static field, destroys later copies, and initializes the notification and
 * AppsFlyer managers.
 */
using UnityEngine;

public class ManagersRegister : MonoBehaviour
{
    public static ManagersRegister instance;

    [SerializeField]
    TrueLevelManager _trueLevelManager;

    [SerializeField]
    QuestManager _questManager;

    [SerializeField]
    NotificationManager _notificationManager;

    [SerializeField]
    WindowManager _ui;

    [SerializeField]
    AppsFlyerAnalyticsManager _appsFlyerAnalyticsManager;

    [SerializeField]
    UnityAnalyticsManager _unityAnalyticsManager;

    [SerializeField]
    FacebookAnalyticsManager _facebookAnalyticsManager;

    public TrueLevelManager trueLevelManager { get { return _trueLevelManager; } }
    public QuestManager questManager { get { return _questManager; } }
    public NotificationManager notificationManager { get { return _notificationManager; } }
    public WindowManager windowManager { get { return _ui; } }
    public RanksManager RanksManager { get { return _ranksManager; } set { _ranksManager = value; } }
    public AppsFlyerAnalyticsManager appsFlyerAnalyticsManager { get { return _appsFlyerAnalyticsManager; } }
    public UnityAnalyticsManager unityAnalyticsManager { get { return _unityAnalyticsManager; } }
    public FacebookAnalyticsManager facebookAnalyticsManager { get { return _facebookAnalyticsManager; } }

    RanksManager _ranksManager;

    /// <summary>
    /// The two Init calls also run on a copy being destroyed, since Destroy takes effect only at
    /// the end of the frame.
    /// </summary>
    public void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        notificationManager.Init();
        appsFlyerAnalyticsManager.Init();
    }
}
