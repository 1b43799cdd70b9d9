/*
 * Empty pointer-down and begin-drag handlers. Any effect comes only from this object being picked
 * by the event system as a receiver.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIScrollStopper : MonoBehaviour, IPointerDownHandler, IEventSystemHandler, IBeginDragHandler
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
    /// <summary>
    /// The event system sends pointer-down to the nearest object up the hierarchy that handles it,
    /// so the event stops here rather than reaching a parent.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
    }
    #endregion
    #region Protected methods

    #endregion
    #region Private methods

    #endregion
}
