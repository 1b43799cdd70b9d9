using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of every window. Showing turns content on and hiding turns it off; the back button calls
/// OnBackClick, which hides the window and gives the screen back to the window it was opened from.
/// </summary>
public class UIWindow : MonoBehaviour
{
    public GameObject content;

    [SerializeField]
    protected Button _backButton;

    [SerializeField]
    protected Button _backgroundButton;

    protected UIWindow _callerWindow;

    private bool _initialized;

    public bool isVisible
    {
        get { return content != null && content.activeSelf; }
    }

    /// <summary>
    /// Runs OnInitialize once; WindowManager.Init calls it for every window.
    /// </summary>
    public void Initialize()
    {
        if (_initialized)
        {
            return;
        }
        _initialized = true;
        OnInitialize();
    }

    public virtual void Show(UIWindow callerWindow = null)
    {
        _callerWindow = callerWindow;
        OnShowing();
        content.SetActive(true);
        OnShown();
    }

    /// <summary>
    /// Hiding a hidden window does nothing. With showCallerWindow the caller is shown again.
    /// </summary>
    public virtual void Hide(bool showCallerWindow = true)
    {
        if (!isVisible)
        {
            return;
        }
        OnHiding();
        content.SetActive(false);
        OnHid();

        if (showCallerWindow && _callerWindow != null)
        {
            UIWindow caller = _callerWindow;
            _callerWindow = null;
            caller.Show();
        }
    }

    protected virtual void OnInitialize()
    {
        if (_backButton != null)
        {
            _backButton.onClick.AddListener(OnBackClick);
        }
    }

    /// <summary>
    /// Sends the window's show event to analytics.
    /// </summary>
    protected virtual void OnShowing()
    {
        Game.analyticsHelper.SendEvent(new AnalyticsEvent("show_window", GetType().Name));
    }

    protected virtual void OnShown()
    {
    }

    protected virtual void OnHiding()
    {
    }

    protected virtual void OnHid()
    {
    }

    protected virtual void OnBackClick()
    {
        Hide();
    }

    protected virtual void Update()
    {
    }
}
