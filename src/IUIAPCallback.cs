using UnityEngine.Purchasing;

/// <summary>
/// UIAPManager からの課金処理の結果通知
/// </summary>
public interface IUIAPCallback
{
	void InitializeSuccess();							// 初期化成功
	void InitializeFailed();							// 初期化失敗
	void PurchaseSuccess();								// 課金成功
	void ProcessPurchase(PurchaseEventArgs args);		// 課金処理 (レシート検証と付与)
	void PurchaseFailed(UIAPManager.ERRORCODE error);	// 課金失敗
	void ConsumSuccess();								// 消費成功
	void ConsumFailed();								// 消費失敗
	void RestoreFinesh(bool result);					// リストア終了
	void RestoreFailed();								// リストア失敗
}
