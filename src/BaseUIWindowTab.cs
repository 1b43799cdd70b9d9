using UnityEngine;

/// <summary>
/// A tab inside a window; showing it turns its object on.
/// </summary>
public class BaseUIWindowTab : MonoBehaviour
{
    public virtual void Show()
    {
        gameObject.SetActive(true);
    }
}
