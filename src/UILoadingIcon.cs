/*
 * Spins the object about its z axis by -200 degrees per second. The step is scaled by
 * Time.deltaTime, so the turn rate does not depend on frame rate.
 */
using UnityEngine;

public class UILoadingIcon : MonoBehaviour
{
    #region Public fields

    #endregion
    #region Protected fields

    #endregion
    #region Serialization fields

    #endregion
    #region Private fields

    #endregion
    #region Public methods
    private void Update()
    {
        transform.Rotate(0, 0, -200 * Time.deltaTime);
    }
    #endregion
    #region Protected methods

    #endregion
    #region Private methods

    #endregion
}
