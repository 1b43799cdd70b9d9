/*
 * Prompt whose back button opens the shop. On initialization it upper-cases the shop label. A back
 * click hides this prompt and the refill lives popup, sets the shop to start on the coins
 * category, then shows the shop.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIWindowGoToShop : UIWindow {
    
    [SerializeField]
    private Text shopButtonText;
    
    protected override void OnInitialize() {
        base.OnInitialize();
        shopButtonText.text = STRING.Get(StringIDs.shop_button.ToString()).ToUpper();
        _backButton.onClick.AddListener(showShop);
    }

    private void showShop()
    {
        Hide(true);
        Game.ui.refillLivesPopup.Hide(true);
        Game.ui.shop.setStartingPosition(ShopCategory.Coins);
        Game.ui.shop.Show(null);
    }
}
