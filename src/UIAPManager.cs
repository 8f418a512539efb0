/*
 * Wraps Unity IAP and reports outcomes to one IUIAPCallback. Setup calls
 * SetCallbackInterfaceClass, SetBuilder, AddProduceID for each product, then InitializePurchasing.
 * OnInitialized stores the controller and extensions that Buy and RestorePurchases need. Buy
 * checks initialization, the busy flag and availability before starting, and the listener methods
 * report the result.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Unity IAP の課金処理。結果は IUIAPCallback に通知する
/// </summary>
public class UIAPManager : MonoBehaviour, IStoreListener
{
	private static UIAPManager _instance;

	public static UIAPManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new GameObject("UIAPManager").AddComponent<UIAPManager>();
				DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}

	// 課金失敗の理由 (PurchaseFailureReason の名前を大文字の区切りにしたもの、NOT_INITIALIZED は初期化前の購入)
	public enum ERRORCODE
	{
		USER_CANCELLED,
		EXISTING_PURCHASE_PENDING,
		PRODUCT_UNAVAILABLE,
		PAYMENT_DECLINED,
		NOT_INITIALIZED,
	}

	IUIAPCallback callback;
	ConfigurationBuilder builder;
	IStoreController storeController;
	IExtensionProvider extensionProvider;
	/// <summary>
	/// Set by Buy and cleared by OnPurchaseFailed, Clear or SetIsDuring; ProcessPurchase leaves it
	/// set.
	/// </summary>
	bool isDuring;	// 購入処理中

	public void Clear()
	{
		callback = null;
		builder = null;
		storeController = null;
		extensionProvider = null;
		isDuring = false;
	}

	public void SetCallbackInterfaceClass(IUIAPCallback callbackClass)
	{
		callback = callbackClass;
	}

	public void SetBuilder()
	{
		// Must run before AddProduceID and InitializePurchasing, which both use builder.
		builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
	}

	public void AddProduceID(string productId, ProductType type, IDs storeIds)
	{
		builder.AddProduct(productId, type, storeIds);
	}

	public void InitializePurchasing()
	{
		UnityPurchasing.Initialize(this, builder);
	}

	public void Buy(string productId, string payload)
	{
		// Before OnInitialized, storeController is null and the request fails with
		// NOT_INITIALIZED; callback must already be set. These early failures leave isDuring
		// unchanged.
		if (storeController == null)
		{
			callback.PurchaseFailed(ERRORCODE.NOT_INITIALIZED);
			return;
		}
		if (isDuring)
		{
			callback.PurchaseFailed(ERRORCODE.EXISTING_PURCHASE_PENDING);
			return;
		}

		var product = storeController.products.WithID(productId);
		if (product == null || !product.availableToPurchase)
		{
			callback.PurchaseFailed(ERRORCODE.PRODUCT_UNAVAILABLE);
			return;
		}

		isDuring = true;
		storeController.InitiatePurchase(productId, payload);
	}

	public void RestorePurchases()
	{
		if (extensionProvider == null)
		{
			callback.RestoreFailed();
			return;
		}
		// Uses the Apple extension and forwards its result to RestoreFinesh.
		extensionProvider.GetExtension<IAppleExtensions>().RestoreTransactions(result => callback.RestoreFinesh(result));
	}

	public void SetIsDuring(bool during)
	{
		isDuring = during;
	}

	public IStoreController GetStoreController()
	{
		return storeController;
	}

	#region IStoreListener

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		storeController = controller;
		extensionProvider = extensions;
		callback.InitializeSuccess();
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
		Debug.Log("IAP initialize failed: " + error);
		callback.InitializeFailed();
	}

	/// <summary>
	/// 購入完了。付与できたら消費する (付与で失敗したら保留にして次回もう一度処理する)
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
	{
		// PurchaseSuccess is reported before delivery is attempted.
		callback.PurchaseSuccess();
		try
		{
			callback.ProcessPurchase(e);
		}
		catch (Exception ex)
		{
			Debug.LogError(ex.ToString());
			callback.ConsumFailed();
			// Pending leaves the transaction open, so Unity IAP hands it to ProcessPurchase again
			// later.
			return PurchaseProcessingResult.Pending;
		}
		callback.ConsumSuccess();
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
	{
		// Clearing the flag lets Buy run again. The regex inserts an underscore before each
		// capital that follows a lowercase letter, so PaymentDeclined becomes PAYMENT_DECLINED,
		// and Enum.Parse accepts only names declared in ERRORCODE.
		isDuring = false;
		// UserCancelled -> USER_CANCELLED
		callback.PurchaseFailed((ERRORCODE)Enum.Parse(typeof(ERRORCODE), Regex.Replace(reason.ToString(), "(?<=[a-z])([A-Z])", "_$1").ToUpper()));
	}

	#endregion
}
