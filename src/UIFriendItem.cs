/*
 * Fills one row of a friend list from that friend's GameData: first name, best score, current map
 * level, star total and a given position number. The footer separator is hidden on the last row.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class UIFriendItem : MonoBehaviour {

    public Image avatar;
    [SerializeField]
    private Text _name;
    [SerializeField]
    private Text _scores;
    [SerializeField]
    private Text _stars;
    [SerializeField]
    private Text _id;
    [SerializeField]
    private Text _level;
    [SerializeField]
    private GameObject _footer;

    // Use this for initialization
    public void Init (GameData friendData, int id, bool isLast)
    {
        _name.text      = friendData.facebookData.first_name;
        // Shows the highest per-level score, and "0" when the list is empty, since Max has no
        // value to return for an empty sequence.
        _scores.text    = friendData.scoresPerLevel.Count > 0 ? friendData.scoresPerLevel.Max().ToString() : 0.ToString();
        _level.text     = friendData.currentMapLevel.ToString();
        _stars.text     = friendData.stars.ToString();
        _id.text        = id.ToString();

        _footer.SetActive(!isLast);
    }
}
