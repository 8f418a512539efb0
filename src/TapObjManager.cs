/*
 * Turns mouse or touch input into taps on stage objects, and shows pooled "+N" gain texts over
 * them. Each frame, Update converts the pointer to world space and raycasts at that point to call
 * Tap on the TapObjBase it finds. It skips this while StageStateManager disables stage taps, or
 * when the press is outside a fixed vertical band. Held input hits the tap_obj layer every frame.
 * The tap_click_obj layer is hit only on the press frame, and only while PopManager reports ad
 * boxes.
 */
using UnityEngine;
using System.Numerics;

public class TapObjManager : MonoBehaviour
{
	private static TapObjManager _instance;
	public static TapObjManager Instance
	{
		get
		{
			// Created on demand if nothing has claimed the slot yet; Awake otherwise keeps the
			// first instance.
			if( _instance == null ) {
				var obj = new GameObject( "TapObjManager" );
				_instance = obj.AddComponent<TapObjManager>();
			}

			return _instance;
		}
	}


	/* アタッチ */
	public GameObject ballTargetObj;
	public GameObject coinTargetObj;
	public GameObject relicTargetObj;
	public GameObject crystalTargetObj;
	public GameObject godJuiceTargetObj;
	public GameObject materialTargetObj;
	public GameObject godBallTargetObj;
	/// <summary>
	/// Canvas that each gain text is parented to and positioned within.
	/// </summary>
	public RectTransform popTextParentCanvasRectTransform;
	public GameObject popObjGetNumTextPrefab;


	/* タップ位置 */
	private Vector2 tapPos;

	/* レイヤーマスク */
	private int tapObjlayerMask;
	private int clickObjlayerMask;
	private RaycastHit2D hit;
	private Vector2 vector2zero = Vector2.zero;


	/* Awake */
	private void Awake()
	{
		if( _instance == null ) {
			_instance = this;
		}

		tapObjlayerMask = 1 << LayerMask.NameToLayer( "tap_obj" );
		clickObjlayerMask = 1 << LayerMask.NameToLayer( "tap_click_obj" );
	}


	/* 更新 */
	private void Update()
	{
		/* Tap入力 */
		if( Input.GetMouseButton( 0 ) )   {
			if( !StageStateManager.Instance.IsEnable( StageStateManager.TYPE.STAGE_OBJ_TAP ) ) {
				return;
			}

			tapPos = Camera.main.ScreenToWorldPoint( Input.mousePosition );

			/* Tap が視界外の処理 */
			if( tapPos.y > 1.0f || tapPos.y < -2.6f ) {
				return;
			}

			// A zero direction with zero distance reports only a collider lying under the point
			// itself.
			hit = Physics2D.Raycast( tapPos, vector2zero, 0.0f, tapObjlayerMask );
			if( hit.collider != null ) {
				hit.collider.gameObject.GetComponent<TapObjBase>().Tap();
			}
		}


		/* ボックス入力 */
		if( PopManager.Instance.GetAdBoxObjNum() > 0 && Input.GetMouseButtonDown( 0 ) ) {
			if( !StageStateManager.Instance.IsEnable( StageStateManager.TYPE.STAGE_OBJ_TAP ) ) {
				return;
			}

			tapPos = Camera.main.ScreenToWorldPoint( Input.mousePosition );

			/* Tap が視界外の処理 */
			if( tapPos.y > 1.0f || tapPos.y < -2.6f ) {
				return;
			}

			hit = Physics2D.Raycast( tapPos, vector2zero, 0.0f, clickObjlayerMask );
			if( hit.collider != null ) {
				hit.collider.gameObject.GetComponent<TapObjBase>().Tap();
			}
		}
	}


	/* 取得テキスト表示 */
	public enum POP_OBJ_TYPE {
		COIN,
		RELIC,
		CRYSTAL,
		MATERIAL,
		GOT_BALL,
	}
	/// <summary>
	/// Both public overloads reduce the count to text; the BigInteger one uses NumStringConverter's
	/// display format.
	/// </summary>
	public void DispPopObjGetNumText( POP_OBJ_TYPE type, Vector2 pos, int num )
	{
		DispPopObjGetNumText( type, pos, num.ToString() );
	}

	public void DispPopObjGetNumText( POP_OBJ_TYPE type, Vector2 pos, BigInteger num )
	{
		DispPopObjGetNumText( type, pos, NumStringConverter.NumConvertToDispString(num) );
	}

	/// <summary>
	/// Each call takes a fresh object from ObjectPool and prefixes the text with "+".
	/// </summary>
	private void DispPopObjGetNumText( POP_OBJ_TYPE type, Vector2 pos, string dispText )
	{
		/* 取得テキストオブジェクト生成 */
		var obj = ObjectPool.instance.GetGameObject( popObjGetNumTextPrefab );
		obj.GetComponent<RectTransform>().SetParent( popTextParentCanvasRectTransform, false ); // 先にセットしないと座標が狂う？

		/* コンポーネント獲得 */
		var textComponent = obj.GetComponent<PopObjGetNumText>();

		/* テキストセット */
		textComponent.SetString( "+" + dispText );

		/* 種類セット */
		textComponent.SetType( type );

		/* 座標セット */
		textComponent.SetPos( popTextParentCanvasRectTransform, pos );
	}
}
