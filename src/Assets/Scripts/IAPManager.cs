/*
 * Handles the single non-consumable "no ads" purchase through Unity IAP. Start first applies a
 * premium flag stored in PlayerPrefs, so returning buyers lose ads before the store answers. It
 * then registers the product and initializes purchasing with this object as listener. When
 * initialization succeeds, OnInitialized keeps the controller and extensions, restores Apple
 * transactions, and asks UIManager to load ads. A purchase or restore of the product reaches
 * ProcessPurchase, which calls RemoveAds.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPManager : MonoBehaviour, IStoreListener
{
    public static IAPManager Instance;
    private IStoreController controller;
    private IExtensionProvider extensions;

    public GameObject noAdsButton;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        if (PlayerPrefs.GetInt("premium", 0) == 0)
        {
            RALVADORSettings.Instance.DisableNoAds = false;
        }
        else
        {
            RALVADORSettings.Instance.DisableNoAds = true;
            RemoveAds();
        }

        var module = StandardPurchasingModule.Instance();

        var builder = ConfigurationBuilder.Instance(module);

        builder.AddProduct("com.ralvador.flashyfireworks.noads", ProductType.NonConsumable);

        UnityPurchasing.Initialize(this, builder);
    }

    public void BuyIAP(string id)
    {
        Debug.Log("Purchasing " + id);

        // Does nothing until OnInitialized has stored the controller.
        if (controller != null)
        {
            controller.InitiatePurchase(id);
        }
    }

    public void RestorePurchases()
    {
        extensions.GetExtension<IAppleExtensions>().RestoreTransactions(result => Debug.Log("Restore purchases: " + result));
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("Initialization failed");
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        Debug.Log("Purchasing process");

        if (e.purchasedProduct.definition.id == "com.ralvador.flashyfireworks.noads")
        {
            RemoveAds();
        }

        // The purchase is always marked Complete, so the store will not deliver it again.
        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Can be called repeatedly: it persists premium=1, hides the button, sets the settings
    /// singleton's DisableNoAds flag, and hides the banner.
    /// </summary>
    void RemoveAds()
    {
        if (PlayerPrefs.GetInt("premium", 0) == 0)
        {
            PlayerPrefs.SetInt("premium", 1);
        }
        noAdsButton.gameObject.SetActive(false);
        RALVADORSettings.Instance.DisableNoAds = true;
        AddApptrManager.Instance.HideBanner();
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        Debug.Log("Failed to buy IAP " + p.ToString());
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("Initialized store");
        this.controller = controller;
        this.extensions = extensions;

        RestorePurchases();
        UIManager.Instance.LoadAds();
    }
}
