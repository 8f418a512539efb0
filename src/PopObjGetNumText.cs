/*
 * Drives a floating label for in-game money pickups. A caller sets its text and a colour by pop
 * type, then SetPos places it over a world point and starts the animation. The label rises by
 * moveY over moveDuration and, in normal battery mode, fades out so that the fade ends with the
 * move. When the move finishes, the object goes back to the object pool.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using uTools;

/// <summary>
/// インゲーム中に取得したゲームマネー UIオブジェクトのロジック
/// </summary>
public class PopObjGetNumText : MonoBehaviour {
	public Text text;

	public RectTransform rectTransform;

	public uTweenPosition utPosition;
	public uTweenAlpha utAlpha;

	public Color coinTextColor = Color.yellow;

	public Color relicTextColor = Color.green;

	public Color crystalTextColor = Color.red;

	public float moveY = 100;

	public float moveDuration = 0.5f;

	public float alphaDuration = 0.3f;

	private Vector3 scaleFrom = new Vector3( 2.0f, 2.0f, 2.0f );
	private Vector3 scaleTo = new Vector3( 1.0f, 1.0f, 1.0f );

	public void SetString( string str )
	{
		text.text = str;
	}

	public void SetType( TapObjManager.POP_OBJ_TYPE type )
	{
		// Types other than the three listed stay white.
		Color color = Color.white;
		switch( type )
		{
			case TapObjManager.POP_OBJ_TYPE.COIN:
				color = coinTextColor;
				break;

			case TapObjManager.POP_OBJ_TYPE.RELIC:
				color = relicTextColor;
				break;

			case TapObjManager.POP_OBJ_TYPE.CRYSTAL:
				color = crystalTextColor;
				break;
		}

		if( text.color != color )
		{
			text.color = color;
		}
	}

	public void SetPos( RectTransform parentRectTranform, Vector2 pos )
	{
		// pos is a world point. It goes to screen space through the main camera and then into the
		// parent's local space, so the label sits over the world object.
		Vector3 screenPos = Camera.main.WorldToScreenPoint( pos );
		Vector2 localPos = Vector2.zero;
		RectTransformUtility.ScreenPointToLocalPointInRectangle( parentRectTranform, screenPos, Camera.main, out localPos );

		rectTransform.localPosition = localPos;

		if( BatteryMode.MODE.NORMAL == BatteryMode.GetCurrentBatteryMode() )
		{
			utAlpha.Reset();
			utAlpha.from = 1.0f;
			utAlpha.to = 0.0f;
			utAlpha.duration = alphaDuration;
			// The delay makes the fade end when the move ends: with 0.5 and 0.3, the fade runs
			// from 0.2 s to 0.5 s. In other battery modes the label stays opaque.
			utAlpha.delay = moveDuration - alphaDuration;
			utAlpha.Play();
		}

		// SetRelative makes moveY an offset from the placed position.
		rectTransform
		.DOLocalMoveY(
			moveY,
			moveDuration
		)
		.SetRelative()
		.SetEase( Ease.Linear )
		.OnComplete(
			() =>
			{
				// This uses Unity's null check, so a label destroyed before the tween ends is not
				// released.
				if( this != null && gameObject != null )
				{
					ObjectPool.instance.ReleaseGameObject( gameObject, 0 );
				}
			}
		);
	}
}
