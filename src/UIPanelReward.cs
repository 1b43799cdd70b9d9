/*
 * Fills a reward entry with its amount, a sprite looked up by name, and a size scaled by a factor.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPanelReward : MonoBehaviour
{
    [SerializeField]
    private Text _text;
    [SerializeField]
    private Image _image;
    [SerializeField]
    private RectTransform _rect;

    public void Init(int amount, string spriteName, float scale)
    {
        _text.text = amount.ToString();
        _image.sprite = SpriteHolder.GetSprite(spriteName);
        // Scales the current size, so repeated calls compound; for example, 100x100 at 1.5 becomes
        // 150x150, then 225x225.
        _rect.sizeDelta *= scale;
    }

}
