using UnityEngine;

/// <summary>
/// Marks an armory button or tab that holds something new to unlock.
/// </summary>
public class ArmoryHighlighter : MonoBehaviour
{
    [SerializeField]
    private GameObject _highlight;

    public void Switch(bool isOn)
    {
        _highlight.SetActive(isOn);
    }
}
