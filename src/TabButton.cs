/*
 * A tab header. A click on its Button raises OnClick with this tab, and a listener such as
 * TabGroup decides which tab is active. SetActive then swaps the normal and active images and
 * shows or hides the tab's content object.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class TabButton : MonoBehaviour
{
    #region Public fields
    public event System.Action<TabButton> OnClick;
    #endregion
    #region Protected fields

    #endregion
    #region Serialization fields
    [SerializeField] Image _normal;
    [SerializeField] Image _active;
    [SerializeField] GameObject _tab;
    #endregion
    #region Private fields
    #endregion
    #region Public methods
    private void Awake()
    {
        // RequireComponent makes Unity add a Button if one is missing, so this lookup finds one.
        // This is the only route from a click to OnClick.
        GetComponent<Button>().onClick.AddListener(OnButtonClick);
    }

    public void OnButtonClick()
    {
        if(OnClick != null)OnClick(this);
   
    }

    public bool IsActive()
    {
        // This reads only the active image's own activeSelf. Unlike SetActive, which skips each
        // unassigned reference, it needs _active to be set.
        return _active.gameObject.activeSelf;
    }

    public void SetActive(bool active)
    {
        // Each of the three objects is null-checked on its own, so a tab with no content object or
        // no normal image still switches whatever is assigned.
        if(active)
        {
            if(_normal != null)_normal.gameObject.SetActive(false);
            if(_active != null)_active.gameObject.SetActive(true);
            if (_tab != null) _tab.gameObject.SetActive(true);
        }
        else
        {
            if(_normal != null)_normal.gameObject.SetActive(true);
            if(_active != null)_active.gameObject.SetActive(false);
            if (_tab != null) _tab.gameObject.SetActive(false);
        }
    }

    #endregion
    #region Protected methods

    #endregion
    #region Private methods

    #endregion
}
