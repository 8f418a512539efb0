/*
 * Handles in-app purchases on top of UIAPManager. InitIAP registers each non-empty product id from
 * IAPMasterManager as a Google Play consumable and starts store initialization, and the store's
 * results come back through the IUIAPCallback methods. StartPurchase allows one purchase at a
 * time: it keeps the caller's callback and an in-progress flag until ProcessPurchase or
 * PurchaseFailed reports back, and each of those clears both the local flag and UIAPManager's. On
 * a valid purchase, ProcessPurchase saves a per-product count and a running total spent and sends
 * analytics. Displayed prices and numeric prices are both read from the store controller's
 * localized product metadata.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using System;

public class IAPManager : MonoBehaviour, IUIAPCallback
{
    private static IAPManager _instance;

    public static IAPManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject("IAPManager").AddComponent<IAPManager>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Set by StartPurchase. ProcessPurchase invokes it with the product id and its validity;
    /// PurchaseFailed invokes it with an empty id and false.
    /// </summary>
    Action<string, bool> purchaseCallback;
    /// <summary>
    /// True from StartPurchase until ProcessPurchase or PurchaseFailed runs; any new purchase
    /// request is refused while it is set.
    /// </summary>
    bool isDuringPurchase;
    string tempProductId = string.Empty;

    /// <summary>
    /// 各課金処理を初期化する
    /// </summary>
    public void InitIAP()
    {
        // The callback target is set before InitializePurchasing is called, so the initialization
        // result reaches this class's InitializeSuccess or InitializeFailed.
        UIAPManager.Instance.Clear();
        // コールバックの設定
        UIAPManager.Instance.SetCallbackInterfaceClass(this);
        // 購入処理のビルダーをセット
        UIAPManager.Instance.SetBuilder();
        // 商品の登録
        string[] proId = GetProductIdList();
        for (int i = 0; i < proId.Length; i++)
        {
            // Master entries whose product_id_an is null or empty are skipped rather than
            // registered.
            if (string.IsNullOrEmpty(proId[i]))
                continue;

            // Each product is registered as Consumable, with its id mapped to the Google Play
            // store name only.
            UIAPManager.Instance.AddProduceID(proId[i], ProductType.Consumable, new IDs { { proId[i], GooglePlay.Name } });    // First->課金キーID , Second->課金種別 , Third->課金先ストア指定
        }

        UIAPManager.Instance.InitializePurchasing();
    }

    /// <summary>
    /// 課金処理開始
    /// </summary>
    public void StartPurchase(string productId, Action<string, bool> callback)
    {
        // A second request while one is pending shows a dialog and answers the new caller at once
        // with an empty id and false. The pending purchase and its stored callback stay untouched.
        if (isDuringPurchase == true)
        {
            Dialog.ShowTitleDialog(StringMasterManager.Instance.Get("UI_DIALOG_DURING_ANOTHER_PURCHAE"));
            callback(string.Empty, false);
            return;
        }

        this.purchaseCallback = callback;
        tempProductId = productId;

        isDuringPurchase = true;
        UIAPManager.Instance.Buy(productId, string.Empty);
    }

    /// <summary>
    /// 課金処理開始(引数違い)
    /// </summary>
    /// <param name="iapId"></param>
    /// <param name="callback"></param>
    public void StartPurchase(int iapId, Action<string, bool> callback)
    {
        // Uses the master row's product_id_an, the same id that InitIAP registered with the store.
        var master = IAPMasterManager.Instance.Get(iapId);
        var productId = GetProductIdFromIAPMaster(master);
        StartPurchase(productId, callback);
    }

    /// <summary>
    /// 初期化成功
    /// </summary>
    public void InitializeSuccess()
    {
        Debug.Log("課金初期化成功");
        UIAPManager.Instance.RestorePurchases();
    }


    /// <summary>
    /// 初期化失敗
    /// </summary>
    public void InitializeFailed()
    {
        Debug.Log("課金初期化失敗");
    }


    /// <summary>
    /// 課金成功
    /// </summary>
    public void PurchaseSuccess()
    {
        Debug.Log("課金処理成功");
    }

    /// <summary>
    /// 課金処理
    /// </summary>
    /// <param name="args"></param>
    public void ProcessPurchase(PurchaseEventArgs args) 
    {   
        Debug.Log("課金処理中");

        // 購入情報の検証
        var validPurchase = true;
        // The validator is built from the Google Play and Apple tangle data and the app's bundle
        // identifier. A receipt that fails validation makes Validate throw IAPSecurityException.
        var validator = new CrossPlatformValidator(GooglePlayTangle.Data(),
                AppleTangle.Data(),
                Application.bundleIdentifier);

        try
        {
            // The parsed receipts are only logged; validity is decided solely by whether Validate
            // throws.
            var result = validator.Validate(args.purchasedProduct.receipt);
            foreach (IPurchaseReceipt productReceipt in result)
            {
                Debug.Log(productReceipt.productID);
                Debug.Log(productReceipt.purchaseDate);
                Debug.Log(productReceipt.transactionID);
            }
        }
        catch (IAPSecurityException)
        {
            Dialog.ShowTitleDialog(StringMasterManager.Instance.Get("DIALOG_BODY_IAP_INVALID"));
            Debug.Log("<color=RED>不正な課金処理です。</color>");
            validPurchase = false;
        }

        // In debug mode every purchase is treated as valid, even one that failed validation.
        if (Define.DEBUG_MODE)
            validPurchase = true;

        var productId = args.purchasedProduct.definition.id;

        if (validPurchase)
        {
            Debug.Log("valid purchased:" + productId);

            // Count and price total are saved before the analytics event is built, so the event
            // carries the updated values.
            AddPurchaseCount(productId);
            AddPurchasePriceSum(productId);

            AnalyticsManager.Instance.SendEvent("PurchasedIAPItem", "product_id", productId, "purchase_count", GetPurchaseCount(productId), "purchase_price_sum", GetPurchasePriceSum(), AnalyticsManager.SEND_TYPE.ALL);
            AnalyticsManager.Instance.SendIAPTransaction(productId, args.purchasedProduct.metadata.localizedPrice, args.purchasedProduct.metadata.isoCurrencyCode, args.purchasedProduct.receipt, null);
        }

        // The callback also runs for invalid purchases, with false, so the caller decides how to
        // react.
        if (purchaseCallback != null)
            purchaseCallback(productId, validPurchase);

        // Clearing both this flag and UIAPManager's lets the next StartPurchase go ahead.
        isDuringPurchase = false;
        UIAPManager.Instance.SetIsDuring(false);
    }

    /// <summary>
    /// 課金失敗
    /// </summary>
    /// <param name="error"></param>
    public void PurchaseFailed(UIAPManager.ERRORCODE error)
    {
        Debug.Log("課金処理失敗: " + error);

        // A user cancellation gets its own message; any other error code is inserted into the
        // failure message text.
        if (error == UIAPManager.ERRORCODE.USER_CANCELLED)
        {
            Dialog.ShowTitleDialog(StringMasterManager.Instance.Get("DIALOG_BODY_IAP_CANCEL"));
        }
        else
        {
            Dialog.ShowTitleDialog(StringMasterManager.Instance.Get("DIALOG_BODY_IAP_FAILURE", error.ToString()));
        }


        if (purchaseCallback != null)
            purchaseCallback(string.Empty, false);

        isDuringPurchase = false;
        UIAPManager.Instance.SetIsDuring(false);
    }

    /// <summary>
    /// 消費成功
    /// </summary>
    public void ConsumSuccess()
    {
        Debug.Log("消費成功");
        // Consumption results release only UIAPManager's busy flag; this class's isDuringPurchase
        // is cleared in ProcessPurchase and PurchaseFailed.
        UIAPManager.Instance.SetIsDuring(false);
    }

    /// <summary>
    /// 消費失敗
    /// </summary>
    public void ConsumFailed()
    {
        Debug.Log("消費失敗");
        UIAPManager.Instance.SetIsDuring(false);
    }

    /// <summary>
    /// リストア終了
    /// </summary>
    public void RestoreFinesh(bool result)
    {
        Debug.Log("リストア終了");
    }

    /// <summary>
    /// リストア失敗
    /// </summary>
    public void RestoreFailed()
    {
        Debug.Log("リストア失敗");
        UIAPManager.Instance.SetIsDuring(false);
    }

    /// <summary>
    /// 課金価格を取得
    /// </summary>
    /// <param name="iapId"></param>
    /// <returns></returns>
    public string GetPriceText(int iapId)
    {
        var master = IAPMasterManager.Instance.Get(iapId);
        var productId = GetProductIdFromIAPMaster(master);
        var controller = UIAPManager.Instance.GetStoreController();
        // Until the store controller exists and lists the product, a loading text from
        // StringMasterManager is returned in place of a price.
        if (controller != null)
        {
            foreach (var product in controller.products.all)
            {
                if (product.definition.id == productId)
                {
                    return product.metadata.localizedPriceString;
                }
            }
        }
        return StringMasterManager.Instance.Get("UI_SERVER_DATA_LOADING");
    }

    public string GetProductIdFromIAPMaster(IAPMaster master)
    {
        // product_id_an is the only master column this class uses as the store product id.
        return master.product_id_an;
    }

    public IAPMaster GetIAPMasterFromProductId(string productId)
    {
        var list = IAPMasterManager.Instance.GetAll();
        foreach (var master in list)
        {
            if (master.product_id_an == productId)
                return master;
        }

        // An id that matches no entry falls back to the first master entry instead of returning
        // null.
        return list[0];
    }

    /// <summary>
    /// 商品IDのリストを取得
    /// </summary>
    /// <returns></returns>
    string[] GetProductIdList()
    {
        var masterList = IAPMasterManager.Instance.GetAll();
        var length = masterList.Count;
        var productIdList = new string[length];
        for (int i = 0; i < length; i++)
        {
            // Entries keep master order and may be null or empty; InitIAP skips those.
            productIdList[i] = masterList[i].product_id_an;
        }

        return productIdList;
    }

    /// <summary>
    /// 課金回数を加算
    /// </summary>
    /// <param name="productId"></param>
    void AddPurchaseCount(string productId)
    {
        SaveWrapper.AttachInt(GetPurchaseCountSaveKey(productId), 1);
    }

    /// <summary>
    /// 課金回数を取得
    /// </summary>
    /// <param name="productId"></param>
    /// <returns></returns>
    public int GetPurchaseCount(string productId)
    {
        return SaveWrapper.GetInt(GetPurchaseCountSaveKey(productId));
    }

    /// <summary>
    /// 課金回数保存キー
    /// </summary>
    /// <param name="productId"></param>
    /// <returns></returns>
    string GetPurchaseCountSaveKey(string productId)
    {
        // One key per product; for example, "purchaseCount_" followed by the product id.
        return "purchaseCount_" + productId;
    }

    /// <summary>
    /// 課金金額を加算
    /// </summary>
    /// <param name="productId"></param>
    void AddPurchasePriceSum(string productId)
    {
        // The price total is a single key shared by all products, increased by the numeric price
        // parsed from the store's localized price string.
        SaveWrapper.AttachInt(GetPurchasePriceSumSaveKey(), GetPriceFromPuroductId(productId));
    }

    /// <summary>
    /// 商品IDから課金価格を取得
    /// </summary>
    /// <param name="productId"></param>
    /// <returns></returns>
    int GetPriceFromPuroductId(string productId)
    {
        var controller = UIAPManager.Instance.GetStoreController();
        // If there is no store controller, or the product is not found, the amount added is 0.
        if (controller == null)
            return 0;

        foreach (var product in controller.products.all)
        {
            if (product.definition.id == productId)
            {
                var priceText = string.Empty;
                // Only the characters '0' to '9' are kept, so "¥1,200" becomes "1200" and parses
                // to 1200; currency symbols and separators are dropped.
                foreach (var c in product.metadata.localizedPriceString)
                {
                    if (0 <= c.CompareTo('0') && c.CompareTo('9') <= 0)
                        priceText += c;
                }

                return int.Parse(priceText);
            }
        }

        return 0;
    }

    /// <summary>
    /// 課金金額を取得
    /// </summary>
    /// <returns></returns>
    int GetPurchasePriceSum()
    {
        return SaveWrapper.GetInt(GetPurchasePriceSumSaveKey());
    }

    /// <summary>
    /// 課金金額保存キー
    /// </summary>
    /// <returns></returns>
    string GetPurchasePriceSumSaveKey()
    {
        return "purchasePriceSum";
    }
}
