/*
 * Hooks PlaySound onto the click of a Button on the same object. _soundEffect holds the per-button
 * TapSfxType, with Button as the default.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIButtonSound : MonoBehaviour
{
    #region Public fields
    public TapSfxType _soundEffect = TapSfxType.Button;
    #endregion
    #region Protected fields

    #endregion
    #region Serialization fields

    #endregion
    #region Private fields

    #endregion
    #region Public methods
    private void Awake()
    {
        // Without a Button on this object this returns null and the next line throws.
        Button button = GetComponent<Button>();
        button.onClick.AddListener(PlaySound);
    }

    private void PlaySound()
    {
    }

    #endregion
    #region Protected methods

    #endregion
    #region Private methods

    #endregion
}
