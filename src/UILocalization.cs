/*
 * At Start, looks up stringId with STRING.Get and optionally upper-cases the first letter or the
 * whole text. It then writes prefix + text + postfix into label with rich text on.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILocalization : MonoBehaviour
{
    #region Public fields
    public string stringId = string.Empty;
    public string prefix = string.Empty;
    public string postfix = string.Empty;
    public bool isCaps;
    public bool isCapital;
    public Text label;
    public string _stringId;
    #endregion
    #region Protected fields

    #endregion
    #region Serialization fields

    #endregion
    #region Private fields
    void Start()
    {
        
        // An empty or null id logs an error with the object's name and leaves label untouched.
        if(string.IsNullOrEmpty(stringId))
        {
            Debug.LogError("String ID not set... (" + stringId + ") (" + gameObject.name + ")");
        } else {
            string localizated_str = STRING.Get(stringId);

            if(isCapital)
            {
                // Only the first character changes, so "hello" becomes "Hello". This step needs a
                // non-empty localized string.
                char[] chars = localizated_str.ToCharArray();
                chars[0] = char.ToUpper(chars[0]);
                localizated_str = new string(chars);
            }
            // This runs after isCapital, so with both flags set the whole text ends up upper-case.
            if(isCaps)
            {
                localizated_str = localizated_str.ToUpper();
            }
                
            label.text = prefix + localizated_str + postfix;
            // Rich text is switched on so tags in prefix, postfix or the localized string are
            // parsed.
            label.supportRichText = true;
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
