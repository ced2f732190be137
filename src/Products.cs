/*
 * Wraps Unity IAP for the Google Play store. init creates the single listener, and its constructor
 * registers two consumable and four non-consumable products before starting store initialization.
 * The store then calls OnInitialized, which keeps the controller and fills priceConverter with
 * localized prices. purchase starts a buy and shows loading screens in both InGameUI and Menu.
 * ProcessPurchase or OnPurchaseFailed later closes those screens. Every registered product id
 * grants the same reward through Menu.unlockAllPacks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;

public class Products : IStoreListener
{
    public static Products shared = null;
    /// <summary>
    /// Null until OnInitialized runs. purchase does nothing while it is null, including after a
    /// failed initialization.
    /// </summary>
    private static IStoreController controller;
    private static IExtensionProvider extensions;

    public const string ProductCoinsSmall = "com.draledor.faraway.coins_small";
    public const string ProductCoinsBig = "com.draledor.faraway.coins_big";
    public const string ProductBonusLevels1 = "com.draledor.faraway.bonus_levels_1";
    public const string ProductBonusLevels2 = "com.draledor.faraway.bonus_levels_2";
    public const string ProductBonusLevels3 = "com.draledor.faraway.bonus_levels_3";
    public const string ProductAllLevels = "com.draledor.faraway.all_levels";

    /// <summary>
    /// Maps product ids to localized price strings. SyncPrice polls it, and it stays empty until
    /// the store initializes.
    /// </summary>
    public static Dictionary<string, string> priceConverter = new Dictionary<string, string>();

    public static void init() {
        if (shared == null) {
            shared = new Products();
        }
    }
    /// <summary>
    /// An unknown id or a product the store marks unavailable is ignored, and no loading screen
    /// appears in that case.
    /// </summary>
    public static void purchase(string productName) {
        if (controller != null) {
            Product product = controller.products.WithID(productName);
            if (product != null && product.availableToPurchase) {
                controller.InitiatePurchase(product);
                InGameUI.showLoading();
                Menu.showLoading();
            }
        }
    }

    public static void update() {
    }

    /// <summary>
    /// UnityPurchasing.Initialize is asynchronous. It reports back through OnInitialized or
    /// OnInitializeFailed on this instance.
    /// </summary>
    public Products() {
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance(AndroidStore.GooglePlay));
        builder.AddProduct(ProductCoinsSmall, ProductType.Consumable);
        builder.AddProduct(ProductCoinsBig, ProductType.Consumable);
        builder.AddProduct(ProductBonusLevels1, ProductType.NonConsumable);
        builder.AddProduct(ProductBonusLevels2, ProductType.NonConsumable);
        builder.AddProduct(ProductBonusLevels3, ProductType.NonConsumable);
        builder.AddProduct(ProductAllLevels, ProductType.NonConsumable);
        UnityPurchasing.Initialize(this, builder);
    }

    public void OnInitialized(IStoreController storeController, IExtensionProvider extensionProvider) {
        controller = storeController;
        extensions = extensionProvider;
        Debug.Log("OnInitialized ");
        foreach (Product product in storeController.products.all) {
            if (ProductAllLevels == product.definition.id) {
                // The all-levels price is also stored under the alias key "ProductAllLevels", so
                // the UI can look it up by that key as well as by its full id.
                priceConverter["ProductAllLevels"] = product.metadata.localizedPriceString;
            }
            
            priceConverter[product.definition.id] = product.metadata.localizedPriceString;
            Debug.Log(product.metadata.localizedPriceString + " " + product.definition.id);
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error) {
        Debug.Log("OnInitializeFailed " + error);
    }
    /// <summary>
    /// The reward is granted and both loading screens are closed as success before returning
    /// Complete. Complete tells the store that the purchase is finished and need not be delivered
    /// again.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) {
        Debug.Log("ProcessPurchase " + e.purchasedProduct.definition.id);
        gotProduct(e.purchasedProduct.definition.id);
        Analytics.Transaction(e.purchasedProduct.definition.id, e.purchasedProduct.metadata.localizedPrice, e.purchasedProduct.metadata.isoCurrencyCode,
                    e.purchasedProduct.receipt, null);
        InGameUI.endLoading(true);
        Menu.endLoading();
        return PurchaseProcessingResult.Complete;
    }
    /// <summary>
    /// All six registered ids lead to the same call, and any other id grants nothing.
    /// </summary>
    private static void gotProduct(string id) {
        if (id == ProductCoinsSmall) {
            Menu.unlockAllPacks();
        }
        if (id == ProductCoinsBig) {
            Menu.unlockAllPacks();
        }
        if (id == ProductBonusLevels1) {
            Menu.unlockAllPacks();
        }
        if (id == ProductBonusLevels2) {
            Menu.unlockAllPacks();
        }
        if (id == ProductBonusLevels3) {
            Menu.unlockAllPacks();
        }
        if (id == ProductAllLevels) {
            Menu.unlockAllPacks();
        }
    }
    public static void restorePurchases() {
        Debug.Log("Restore purchases not implemented on this platform");
    }
    /// <summary>
    /// Closes both loading screens with a failure result.
    /// </summary>
    public void OnPurchaseFailed(Product i, PurchaseFailureReason p) {
        Debug.Log("OnPurchaseFailed " + i.definition.id + " " + p);
        InGameUI.endLoading(false);
        Menu.endLoading();
    }
}
