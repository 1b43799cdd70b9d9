/*
 * Shrinks a UI button while it is pressed and grows it back when released. Its coroutines run on
 * the shared UIButtonScallerSpike host rather than on the button. OnPointerDown starts a shrink
 * and a Watcher. Each frame the Watcher tests the pointer against a hit rectangle taken at press
 * time and switches between shrinking and growing as the pointer leaves or re-enters. OnPointerUp
 * stops the Watcher and grows the button back. The _pressing and _unpressing flags stop the
 * Watcher from restarting an animation every frame.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIButtonScaller : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    #region Public fields
    /// <summary>
    /// This is true while either the shrink or the grow-back coroutine is still moving the scale.
    /// </summary>
    public bool IsPressed { get { return _pressing || _unpressing; } }
    public bool RecalculatePivot  = true;
    /// <summary>
    /// When false, the Watcher rebuilds the hit rectangle every frame so it follows a moving
    /// button. When true, the rectangle from press time is kept.
    /// </summary>
    public bool IsStatic = true;
    private bool _atButton = false;
    #endregion
    #region Protected fields
    private bool _pressing;
    private bool _unpressing;
    private IEnumerator _pressingCoroutine;
    #endregion
    #region Serialization fields
    #endregion
    #region Private fields
    private IEnumerator _unpressingCoroutine;
    private IEnumerator _watcherCoroutine;
    /// <summary>
    /// PRESS_SCALE is the fraction of the start scale to shrink toward. PRESS_TIME is used as the
    /// Lerp fraction for each step, not as a duration.
    /// </summary>
    private const float PRESS_SCALE = 0.9f;
    private const float PRESS_TIME = 0.5f;
    private Vector2 _rectTrueSize;
    private RectTransform _rectTransform;
    private Button _target;
    private Vector3 _startScale;
    private bool _realSizeCalculated = false;
    private Rect _hitboxRect;

    #endregion
    #region Public methods
    void Start() 
    {
        _rectTransform = GetComponent<RectTransform>();
        _target = GetComponent<Button>();

        // The pivot moves to the centre so scaling shrinks toward the middle. Restoring offsetMin
        // and offsetMax afterwards keeps the rect's edges where they were.
        if(RecalculatePivot)
        {
            var oldMin = _rectTransform.offsetMin;
            var oldMax = _rectTransform.offsetMax;
            _rectTransform.pivot = new Vector2(0.5f, 0.5f);
            _rectTransform.offsetMin = oldMin;
            _rectTransform.offsetMax = oldMax;
        }

        // The scale is captured after the pivot change. Both coroutines use it as the full-size
        // target.
        _startScale = _rectTransform.localScale;
    }

    private void OnDisable() 
    {
        // The animations run on the spike host, so disabling this component does not stop them.
        // Clearing the flags makes IsPressed read false at once.
        _pressing = false;
        _unpressing = false;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if(_target == null || !_target.interactable)
        {
            return;
        }
            
        // All coroutines run on the shared spike host, so only this button's own animations and
        // watcher are ended; another button still growing back finishes. OnPress checks whether
        // this button has been destroyed.
        if (_pressingCoroutine != null) UIButtonScallerSpike.Instance.StopCoroutine(_pressingCoroutine);
        if (_unpressingCoroutine != null) UIButtonScallerSpike.Instance.StopCoroutine(_unpressingCoroutine);
        if (_watcherCoroutine != null) UIButtonScallerSpike.Instance.StopCoroutine(_watcherCoroutine);
        // This flag is cleared by hand because a stopped coroutine never reaches its own line that
        // resets it.
        _unpressing = false;

        _pressingCoroutine = OnPress();
        // The hit rectangle is taken before the shrink coroutine starts.
        _hitboxRect = RectTransformToScreenSpace(_rectTransform);
        UIButtonScallerSpike.Instance.StartCoroutine(_pressingCoroutine);
        _watcherCoroutine = Watcher();
        UIButtonScallerSpike.Instance.StartCoroutine(_watcherCoroutine);
    }

    public Rect RectTransformToScreenSpace(RectTransform rt)
    {
        // The size is measured from rect size times lossyScale only on the first call, then
        // reused, so later scaling of the button does not change the hit area. Abs keeps mirrored
        // (negative) scales positive.
        if(!_realSizeCalculated)
        {
            _rectTrueSize = Vector2.Scale (rt.rect.size, rt.lossyScale);
            _rectTrueSize.x = Mathf.Abs(_rectTrueSize.x);
            _rectTrueSize.y = Mathf.Abs(_rectTrueSize.y);
            _realSizeCalculated = true;
        }


        if(this == null) return new Rect(0, 0, 0, 0);
        // The corner is the position minus size times pivot. For example, a 200×100 size with
        // pivot (0.5, 0.5) at (300, 400) gives a rect from (200, 350) to (400, 450).
        return new Rect((Vector2)rt.position - new Vector2((_rectTrueSize.x) * rt.pivot.x, (_rectTrueSize.y) * rt.pivot.y), _rectTrueSize);
    }

    public IEnumerator Watcher()
    {
        while(true)
        {
            if (this == null) yield break;

            // The mouse position is converted with the main camera and compared against a
            // rectangle built from the transform's position.
            Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            if(!IsStatic)
            {
                _hitboxRect = RectTransformToScreenSpace(_rectTransform);
            }

            _atButton = _hitboxRect.Contains(pos);

            // On re-entering, the shrink restarts and any grow-back is stopped. The flag keeps
            // this from firing again each frame while the shrink runs.
            if(_atButton && !_pressing)
            {
                _pressingCoroutine = OnPress();
                UIButtonScallerSpike.Instance.StartCoroutine(_pressingCoroutine);
                if (_unpressingCoroutine != null)
                {
                    UIButtonScallerSpike.Instance.StopCoroutine(_unpressingCoroutine);
                }
                _unpressing = false;
            }

            // On leaving, the grow-back starts and the shrink is stopped. _pressing is cleared
            // here because the stopped coroutine cannot clear it.
            if(!_atButton && !_unpressing)
            {
                _unpressingCoroutine = OnUnpress();
                UIButtonScallerSpike.Instance.StartCoroutine(_unpressingCoroutine);
                UIButtonScallerSpike.Instance.StopCoroutine(_pressingCoroutine);
                _pressing = false;
            }

            // This loop ends by itself only once this button is destroyed. Otherwise it stops when
            // OnPointerUp or this button's next OnPointerDown stops it.
            yield return null;
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Ends this button's watcher and shrink, whose flag is cleared here as it cannot clear it
        // itself; other buttons' animations go on.
        if (_watcherCoroutine != null) UIButtonScallerSpike.Instance.StopCoroutine(_watcherCoroutine);
        if (_pressingCoroutine != null) UIButtonScallerSpike.Instance.StopCoroutine(_pressingCoroutine);
        if (_unpressingCoroutine != null) UIButtonScallerSpike.Instance.StopCoroutine(_unpressingCoroutine);
        _pressing = false;
        _unpressingCoroutine = OnUnpress();
        UIButtonScallerSpike.Instance.StartCoroutine(_unpressingCoroutine);     
    }

    public IEnumerator OnPress()
    {
        _pressing = true;
        while(true)
        {
            if (this == null) yield break;

            // Only x is checked. Each step closes half the gap to 0.9 of the start scale: 1 → 0.95
            // → 0.925 → 0.9125, one step every 0.033 s.
            if(Mathf.Abs(transform.localScale.x) > Mathf.Abs(_startScale.x * PRESS_SCALE))
            {
                transform.localScale = Vector3.Lerp(transform.localScale, _startScale * PRESS_SCALE, PRESS_TIME);
                yield return new WaitForSeconds(0.033f);  
            }
            else
            {
                break;
            }
        }

        _pressing = false;
    }

    public IEnumerator OnUnpress()
    {
        _unpressing = true;
        while(true)
        {
            // A destroyed button ends the loop here but still falls through to clear the flag.
            if (this == null) break;
            
            // This mirrors OnPress in the other direction: from 0.9, each step halves the gap to
            // 1, giving 0.95, then 0.975.
            if(Mathf.Abs(transform.localScale.x) < Mathf.Abs(_startScale.x))
            {
                transform.localScale = Vector3.Lerp(transform.localScale, _startScale, PRESS_TIME);
                yield return new WaitForSeconds(0.033f);
            }
            else
            {
                break;
            }
        }

        _unpressing = false;
    }

    /// <summary>
    /// This is empty. Implementing the drag handler makes the event system pick this object as the
    /// drag target instead of one further up the hierarchy.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {

    }
    #endregion
    #region Protected methods

    #endregion
    #region Private methods

    #endregion
}
