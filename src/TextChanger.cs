/*
 * Sets a UI Text to STRING.Get(newText), either on this object's own Text component or on the
 * assigned text field.
 */
using UnityEngine;

public class TextChanger : MonoBehaviour
{
    [SerializeField]
    private string newText;

    [SerializeField] private UnityEngine.UI.Text text;

    public void changeText()
    {
        GetComponent<UnityEngine.UI.Text>().text = STRING.Get(newText);
    }

    public void changeCustomText()
    {
        if (text != null) {
            text.text = STRING.Get(newText);
        } else {
            Debug.LogError("Animator couldn't find Text component");
        }
    }
}
