/*
 * Keeps one persistent billing component for the in-app store. On Start it asks the stores for the
 * configured products. It buys products by index and listens for purchase, restore and
 * product-list events. A verified purchase or a restore of the first product ID hides banners,
 * sets the ad SDK's hide flag and saves RemoveAds as 1, which LevelManager reads before showing
 * interstitials.
 */
using UnityEngine;
using VoxelBusters.Utility;
using VoxelBusters.NativePlugins;

public class PurchaseController : MonoBehaviour {

    private static PurchaseController _instance;

    /// <summary>
    /// If the instance is accessed before any Awake has run, a scene search finds the component and
    /// marks it to survive scene loads.
    /// </summary>
    public static PurchaseController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<PurchaseController>();
                if (_instance != null)
                {
                    DontDestroyOnLoad(_instance.gameObject);
                }
            }

            return _instance;
        }
    }

    private PurchaseController()
    {
    }

    void Awake()
    {
        Debug.Log("Awake called !" + this.name);

        // The first instance is kept across scene loads. A copy in a later scene destroys its own
        // game object, so only one set of billing event handlers stays registered.
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            if (this != _instance)
                Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Product identifiers matched against transaction results. Index 0 is the remove-ads product.
    /// </summary>
    public string[] PurchaseId;

    // Use this for initialization
    void Start () {

        RequestBillingProducts();
    }

    public void BuyProduct(int num)
    {
        // num is an index into the product list configured in the billing settings, not into
        // PurchaseId.
        NPBinding.Billing.BuyProduct(NPSettings.Billing.Products[num]);
    }

    public void RestoreProduct()
    {
        NPBinding.Billing.RestorePurchases();
    }

    #region Callback Methods

    public void RequestBillingProducts()
    {
        // Request for your products from IOS and Android stores.
        NPBinding.Billing.RequestForBillingProducts(NPSettings.Billing.Products);
    }

    void OnEnable()
    {
        // Handlers are attached on enable, so callbacks reach this component only while it is
        // active.
        Billing.DidFinishRequestForBillingProductsEvent += OnDidFinishProductsRequest;
        Billing.DidFinishProductPurchaseEvent += OnDidFinishTransaction;
        Billing.DidFinishRestoringPurchasesEvent += OnDidFinishRestoringPurchases;
    }

    void OnDisable()
    {
        Billing.DidFinishRequestForBillingProductsEvent -= OnDidFinishProductsRequest;
    }

    void OnDidFinishRestoringPurchases(BillingTransaction[] _transactions, string _error)
    {
        Debug.Log(string.Format("Received restore purchases response. Error = {0}.", _error.GetPrintableString()));

        // The transactions array may be null when the restore returns an error, and the count is
        // logged only when it is not.
        if (_transactions != null)
        {
            Debug.Log(string.Format("Count of transaction information received = {0}.", _transactions.Length));

            foreach (var _transaction in _transactions)
            {
                Debug.Log("Product Identifier = " + _transaction.ProductIdentifier);


                // Restoring the remove-ads product gives the same result as buying it, so a
                // reinstall can recover an ad-free state.
                if (_transaction.ProductIdentifier == PurchaseId[0])
                {
                        ConsoliAds.Instance.HideBanner();
                        ConsoliAds.Instance.hideAds = true;
                        Preferences.Instance.RemoveAds = 1;
                   }
                else if (_transaction.ProductIdentifier == PurchaseId[1])
                {
                }
            }
        }
    }

    void OnDidFinishTransaction(BillingTransaction _transaction)
    {
        if (_transaction != null)
        {
            // Rewards are given only for transactions that passed verification and whose state is
            // purchased. Other states cause no change.
            if (_transaction.VerificationState == eBillingTransactionVerificationState.SUCCESS)
            {
                if (_transaction.TransactionState == eBillingTransactionState.PURCHASED)
                {
                    if (_transaction.ProductIdentifier == PurchaseId[0])
                    {
                        ConsoliAds.Instance.HideBanner();
                        ConsoliAds.Instance.hideAds = true;
                        Preferences.Instance.RemoveAds = 1;
                    }
                    else if (_transaction.ProductIdentifier == PurchaseId[1])
                    {
                    }
                }
            }
        }
    }
    void OnDidFinishProductsRequest(BillingProduct[] _regProductsList, string _error)
    {
        if (_error != null)
        {
        }
    }

    #endregion
}
