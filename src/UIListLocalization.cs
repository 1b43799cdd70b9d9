/*
 * At Start, fills each Text in _labels with the STRING.Get result for the id at the same index in
 * _ids.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIListLocalization : MonoBehaviour
{
    #region Public fields
    #endregion
    #region Protected fields

    #endregion
    #region Serialization fields
    [SerializeField] private Text[] _labels;
    [SerializeField] private string[] _ids;
    #endregion
    #region Private fields
    void Start()
    {
        // A count mismatch is only logged. The loop still runs over _labels' length.
        if(_labels.Length != _ids.Length) Debug.LogError("Invalid localization count");

        for(int i = 0; i < _labels.Length; ++i)
        {
            // An empty or null id logs an error and leaves that label's text unchanged. The other
            // labels are still filled.
            if(string.IsNullOrEmpty(_ids[i])){
                Debug.LogError("String ID not set...");
            }else{
                _labels[i].text = STRING.Get(_ids[i]);
            }
        }
    }

    #endregion
    #region Public methods

    #endregion
    #region Protected methods

    #endregion
    #region Private methods

    #endregion
}
