/*
 * Sets up Unity IAP with four consumable credit packs and a non-consumable ad remover. It reaches
 * the rest of the game through a lazily created, persistent singleton. Start registers the
 * products and starts asynchronous store initialisation. The store then calls OnInitialized or
 * OnInitializeFailed, and only after OnInitialized can PurchaseProduct start a purchase. Completed
 * purchases arrive in ProcessPurchase, which adds money to the player or switches ads off.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class MyIAPManager : MonoBehaviour, IStoreListener
{
	/// <summary>
	/// True only after OnInitialized has stored both the controller and the extension provider.
	/// </summary>
	public bool initialized { get { return controller != null && extensions != null; } }
	public IStoreController controller; 
    private IExtensionProvider extensions;

    /// <summary>
    /// Resolution order is the cached instance, then any MyIAPManager already in the scene, then a
    /// new GameObject carrying a fresh component. The new component's Start will register the
    /// products.
    /// </summary>
    public static MyIAPManager instance
    {
		get
		{ 
			if(_instance != null)
				return _instance;

			_instance = (MyIAPManager)FindObjectOfType(typeof(MyIAPManager));

			if(_instance != null)
				return _instance;
			
			GameObject singleton = new GameObject("IAPManager");
			_instance = (MyIAPManager)singleton.AddComponent(typeof(MyIAPManager));	

			return _instance;
		}
    }

	private static MyIAPManager _instance;

	/// <summary>
	/// Creates the manager only when no instance is cached yet. It does not search the scene the
	/// way the instance getter does.
	/// </summary>
	public static void Initialise()
	{
		if(_instance != null)
			return;

		GameObject singleton = new GameObject("IAPManager");
		_instance = (MyIAPManager)singleton.AddComponent(typeof(MyIAPManager));	
	}

    void Start()
    {
        // Each product gets a store-independent ID plus the store-specific IDs used on Google Play
        // and the Mac App Store. ProcessPurchase matches on the store-independent ID.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        //add more products here
        builder.AddProduct("5000_credits_pack", ProductType.Consumable, new IDs
        {
             { "credits_pack_1_t", GooglePlay.Name },
            { "credits_pack_1_t", MacAppStore.Name },
        });
        builder.AddProduct("10000_credits_pack", ProductType.Consumable, new IDs
        {
             { "credits_pack_2_t", GooglePlay.Name },
            { "credits_pack_2_t", MacAppStore.Name },
        });
        builder.AddProduct("15000_credits_pack", ProductType.Consumable, new IDs
        {
             { "credits_pack_3_t", GooglePlay.Name },
            { "credits_pack_3_t", MacAppStore.Name },
        });
        builder.AddProduct("20000_credits_pack", ProductType.Consumable, new IDs
        {
             { "credits_pack_4_t", GooglePlay.Name },
            { "credits_pack_4_t", MacAppStore.Name },
        });
        builder.AddProduct("no_ads", ProductType.NonConsumable, new IDs
        {
             { "no_ads", GooglePlay.Name },
            { "no_ads", MacAppStore.Name },
        });

        // Initialization is asynchronous; its result arrives later through OnInitialized or
        // OnInitializeFailed on this listener.
        UnityPurchasing.Initialize(this, builder);
		
		// Registers this component as the singleton and keeps it across scene loads. This matters
		// when it was placed in the scene rather than created by the getter.
		_instance = this;
		
		DontDestroyOnLoad(gameObject);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("IAP initialisation success");
		
        this.controller = controller;
        this.extensions = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("IAP initialisation failed: " + error);
    }

    /// <summary>
    /// Adds the pack's credits through SetMoney, which also writes the new balance to PlayerPrefs.
    /// For example, buying "10000_credits_pack" with 500 money leaves 10500.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        if (e.purchasedProduct.definition.id == "5000_credits_pack")
        {
            Player.curPlayerInstance.SetMoney(Player.curPlayerInstance.money + 5000);
        }

        if (e.purchasedProduct.definition.id == "10000_credits_pack")
        {
            Player.curPlayerInstance.SetMoney(Player.curPlayerInstance.money + 10000);
        }

        if (e.purchasedProduct.definition.id == "15000_credits_pack")
        {
            Player.curPlayerInstance.SetMoney(Player.curPlayerInstance.money + 15000);
        }

        if (e.purchasedProduct.definition.id == "20000_credits_pack")
        {
            Player.curPlayerInstance.SetMoney(Player.curPlayerInstance.money + 20000);
        }

        // Ad removal is stored as a PlayerPrefs flag, the "btn_noads" button is hidden if it
        // exists in the current scene, and AdsManager is told to stop ads.
        if (e.purchasedProduct.definition.id == "no_ads")
        {
            PlayerPrefs.SetString("AdsDisabled", "disabled");
            GameObject removeAdsBtn = GameObject.Find("btn_noads");
            if (removeAdsBtn != null)
            {
                removeAdsBtn.SetActive(false);
            }
            AdsManager.DisableAds();
        }
        // Returning Complete tells the store that delivery is finished for this transaction.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        switch(p)
        {
            case PurchaseFailureReason.PurchasingUnavailable:
            break;
            case PurchaseFailureReason.DuplicateTransaction:
            break;
        }
    }

    /// <summary>
    /// Looks for the "wnd_IAPMessageWindow" child under the first Canvas found and shows it through
    /// its GUI_Animator. Nothing happens if there is no canvas or no such child.
    /// </summary>
    public void ShowIAPMessageWindow(string message)
    {
        Canvas canvas = FindObjectOfType<Canvas>();
        if (canvas != null)
        {
                Transform IAPMessageWindow_trans = canvas.transform.FindDeepChild("wnd_IAPMessageWindow");
                if (IAPMessageWindow_trans != null)
                {
                    GUI_Animator gui = IAPMessageWindow_trans.GetComponent<GUI_Animator>();
                    gui.Show();
                }
            }
    }

    /// <summary>
    /// Purchases can only start once the store controller is available; before that, the message
    /// window is shown instead.
    /// </summary>
    public void PurchaseProduct(string prodictID)
    {
        if (initialized)
        {
            controller.InitiatePurchase(prodictID);
        }
        else
        {
			ShowIAPMessageWindow(string.Empty);
        }
    }
}
