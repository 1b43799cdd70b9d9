/*
 * Shows one rank badge, whose RankConfig is picked by the object's position among its siblings.
 * Init loads the sprite and star count, and it subscribes checkEarn to Game.DataLoaded so the
 * badge is marked earned once data arrives. Clicking opens the rank popup with the earned state at
 * the time of the click.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIRank : MonoBehaviour
{
    [SerializeField]
    private Image rank;
    [SerializeField]
    private Image currentRank;
    [SerializeField]
    private Image star;
    [SerializeField]
    private Image border;
    [SerializeField]
    private Text starsAmount;
    [SerializeField]
    private Button rankButon;

    public RankConfig config { get; private set; }
    private bool isEarned;

    public void Init()
    {
        // Enabling the layout group and running a horizontal pass, then forcing a canvas update,
        // sizes the star row around the new text.
        starsAmount.transform.parent.GetComponent<HorizontalLayoutGroup>().enabled = true;
        starsAmount.transform.parent.GetComponent<HorizontalLayoutGroup>().SetLayoutHorizontal();

        config = Config<RanksConfig>.instance.ranks[transform.GetSiblingIndex()];
        rank.sprite = SpriteHolder.GetSprite(config.name);
        starsAmount.text = config.stars.ToString();
        Canvas.ForceUpdateCanvases();
        Game.DataLoaded += checkEarn;
        rankButon.onClick.AddListener(() =>
        {
            // The lambda reads isEarned when clicked, so the popup reflects an earn() made after
            // Init.
            Game.ui.rankPopup.Show(false, config, isEarned);
        });

        // The rank named "private" shows no star icon or star count.
        star.gameObject.SetActive(config.name != "private");
        starsAmount.gameObject.SetActive(config.name != "private");
    }

    private void checkEarn()
    {
        // Every rank up to and including the earned index counts as earned; for example,
        // earnedRanks 2 marks the badges at indices 0, 1 and 2.
        if (transform.GetSiblingIndex() <= Game.data.earnedRanks)
        {
            earn();
        }
    }

    public void setCurrentRank(bool isOn)
    {
        currentRank.sprite = isOn ? SpriteHolder.GetSprite("rank_current") : null;
        // The current rank is enlarged to 1.35x and returns to normal size when turned off.
        rank.GetComponent<RectTransform>().localScale = isOn ? new Vector3(1.35f, 1.35f, 1f) : Vector3.one;
        currentRank.gameObject.SetActive(isOn);
    }

    public void earn()
    {
        star.sprite = SpriteHolder.GetSprite("star");
        isEarned = true;
    }
}
