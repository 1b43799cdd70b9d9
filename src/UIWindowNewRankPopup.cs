/*
 * Announces a newly earned rank with its localized name and sprite. Once hidden, it opens the rank
 * detail popup for the earned rank and then the ranks list.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIWindowNewRankPopup : UIWindow {
    [SerializeField] Text text;
    [SerializeField] Image image;

    public override void Show(UIWindow callerWindow = null) {
        base.Show(callerWindow);
        text.text = string.Format(STRING.Get(StringIDs.new_rank_plot.ToString()), STRING.Get(Config<RanksConfig>.instance.ranks[Game.data.earnedRanks].name));
        image.sprite = SpriteHolder.GetSprite( Config<RanksConfig>.instance.ranks[Game.data.earnedRanks].name);
    }

    protected override void OnHid()
    {
        base.OnHid();
        // Clamps to the last configured rank; for example, with 5 ranks and earnedRanks at 7, rank
        // 4 is shown.
        int rank = Game.data.earnedRanks < Config<RanksConfig>.instance.ranks.Count
            ? Game.data.earnedRanks.GetDecrypted()
            : Config<RanksConfig>.instance.ranks.Count - 1;
        Game.ui.rankPopup.Show(isNewRank:true, configParam:Config<RanksConfig>.instance.ranks[rank], isEarned: true);
        Game.ui.ranksPopup.Show();
    }
}
