/*
 * Buys coin packs through Unity IAP. Awake creates the configuration builder, AddProduct fills it,
 * and FinishInitializePurchasing hands it to UnityPurchasing.Initialize, so every product must be
 * added before that call. The store answers through the IStoreListener callbacks: OnInitialized
 * keeps the controller and extensions that Purchase needs, and ProcessPurchase pays for each
 * completed purchase. A purchase made before initialization has finished is only logged.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// In-app purchases of coin packs through the store. A completed purchase pays the pack's coins
/// and sets HAS_PURCHASED_COINS, which Game.checkIAP turns into the coins animation.
/// </summary>
public class Shop : MonoBehaviour, IStoreListener
{
    private ConfigurationBuilder _builder;
    private IStoreController _controller;
    private IExtensionProvider _extensions;

    private void Awake()
    {
        _builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
    }

    /// <summary>
    /// Registers a consumable product under the game's id with its Google Play and App Store ids.
    /// </summary>
    public void AddProduct(string id, string googleId, string appleId)
    {
        // The one product id maps to one id per store.
        _builder.AddProduct(id, ProductType.Consumable, new IDs
        {
            { googleId, GooglePlay.Name },
            { appleId, AppleAppStore.Name }
        });
    }

    public void FinishInitializePurchasing()
    {
        UnityPurchasing.Initialize(this, _builder);
    }

    public bool IsInitialized()
    {
        // Both are set only in OnInitialized.
        return _controller != null && _extensions != null;
    }

    public void Purchase(ShopItem item)
    {
        if (!IsInitialized())
        {
            Debug.LogError("Purchase failed: store not initialized");
            return;
        }

        Product product = _controller.products.WithID(item.id);
        // A product that is unknown to the store or not purchasable is logged and not bought.
        if (product == null || !product.availableToPurchase)
        {
            Debug.LogError("Purchase failed: product not available " + item.id);
            return;
        }
        _controller.InitiatePurchase(product);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        _controller = controller;
        _extensions = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.LogError("Store initialization failed: " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // The purchased product's id is looked up among the configured coin packs.
        ShopItem item = Config<ShopItemsConfig>.instance.coins.FirstOrDefault(x => x.id == args.purchasedProduct.definition.id);
        if (item == null)
        {
            Debug.LogError("Unknown product purchased: " + args.purchasedProduct.definition.id);
            // An unknown product is still answered Complete, so the store counts the purchase as
            // finished and does not deliver it again.
            return PurchaseProcessingResult.Complete;
        }

        // The coins are paid first, then the item's own callback runs, the flag is set and the
        // record is sent. Saving comes last, so the save includes all of these.
        Game.playerCoins.add(item.amount, true);
        item.OnPurchased();
        PlayerPrefs.SetInt("HAS_PURCHASED_COINS", 1);
        Game.Send(new GameRecord(GameRecordType.inAppPurchase, "purchase_" + item.id, 0, item.amount));
        Game.SaveProgress();
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log("Purchase failed: " + product.definition.id + " " + failureReason);
    }
}
