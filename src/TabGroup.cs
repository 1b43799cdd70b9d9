/*
 * Keeps one TabButton of _tabButtons active. Awake shows _activeTabButton and subscribes to every
 * button's OnClick. Each click activates the clicked tab, deactivates the rest, then raises
 * OnButtonClick with the clicked tab's GameObject. When _shouldReset is true, disabling the group
 * turns the tabs back to _activeTabButton, because a click never changes that field.
 */
using UnityEngine;

public class TabGroup : MonoBehaviour
{
    #region Public fields
    public GameObjectDelegate OnButtonClick;
    #endregion
    #region Protected fields

    #endregion
    #region Serialization fields
    [SerializeField] private TabButton _activeTabButton;
    /// <summary>
    /// _activeTabButton should be one of these. If it is not, no tab starts active, since every
    /// comparison below fails.
    /// </summary>
    [SerializeField] private TabButton[] _tabButtons;
    [SerializeField] private bool _shouldReset = true;
    #endregion
    #region Private fields
    #endregion
    #region Public methods
    private void Awake()
    {
        for (int i = 0; i < _tabButtons.Length; i++)
        {
            // Tabs are matched by Unity instance id, so two different tab objects never compare
            // equal.
            bool active = _tabButtons[i].GetInstanceID() == _activeTabButton.GetInstanceID();
            _tabButtons[i].SetActive(active);
            // Subscriptions are made once here and never removed.
            _tabButtons[i].OnClick += OnTabButtonClick;
        }
    }

    private void OnTabButtonClick(TabButton tabButton)
    {
        for (int i = 0; i < _tabButtons.Length; i++)
        {
            bool active = _tabButtons[i].GetInstanceID() == tabButton.GetInstanceID();
            _tabButtons[i].SetActive(active);
        }      
        // Raised once on each click, with the clicked tab, after every tab's state is set.
        if (OnButtonClick != null) OnButtonClick(tabButton.gameObject);
    }

    private void OnDisable()
    {
        // With _shouldReset false, the tab last clicked stays shown the next time the group is
        // enabled.
        if (_shouldReset)
        {
            for (int i = 0; i < _tabButtons.Length; i++)
            {
                bool active = _tabButtons[i].GetInstanceID() == _activeTabButton.GetInstanceID();
                _tabButtons[i].SetActive(active);
            }
        }
    }
    #endregion
    #region Protected methods

    #endregion
    #region Private methods

    #endregion
}
