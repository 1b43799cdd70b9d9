/*
 * A host object whose latest instance, set in Awake, is exposed statically so UIButtonScaller can
 * start and stop its coroutines here rather than on each button.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIButtonScallerSpike : MonoBehaviour 
{
    #region Public fields
    public static UIButtonScallerSpike Instance { get; private set; }
    #endregion
    #region Protected fields

    #endregion
    #region Serialization fields

    #endregion
    #region Private fields

    #endregion
    #region Public methods
    void Awake()
    {
        // A later Awake replaces the reference, and nothing in this class clears it.
        Instance = this;
    }

    #endregion
    #region Protected methods

    #endregion
    #region Private methods

    #endregion
}
