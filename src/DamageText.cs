/*
 * Pops a damage number over an enemy: the value is formatted, placed in UI space from a world
 * position, scaled from 2 down to 1, raised 170 units, and faded near the end before the object
 * goes back to the pool. Play resets the color and scale each time, so a pooled instance can be
 * replayed.
 */
using System.Numerics;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using uTools;

public class DamageText : MonoBehaviour {

    public Text text;
    public RectTransform rectTransform;
    public uTweenAlpha utAlpha;
    private Color defaultTextColor;

    public float scaleDuration = 0.1f;
    public float moveY = 170f;
    public float moveDuration = 0.7f;
    public float alphaDuration = 0.3f;

    private Vector3 scaleFrom = new Vector3( 2f, 2f, 2f );
    private Vector3 scaleTo = new Vector3( 1f, 1f, 1f );

    private Vector2 selfPos = new Vector2( 0f, 0f );

    private void Awake() {
        defaultTextColor = text.color;
    }
    
    public void SetNum( BigInteger num ) {
        text.text = NumStringConverter.NumConvertToDispString( num );
    }

    public void SetPos( RectTransform parentRectTranform, Vector2 pos ) {
        // 敵のポジションからスクリーン座標を計算.
        Vector3 screenPoint = Camera.main.WorldToScreenPoint( pos );

        // UIの親RectTransformのローカル座標を計算.
        Vector2 localPoint = Vector2.zero;
        // The main camera converts world to screen and also screen to the parent's local space, so
        // the result lines up when the canvas renders through that camera.
        RectTransformUtility.ScreenPointToLocalPointInRectangle( parentRectTranform, screenPoint, Camera.main, out localPoint );

        rectTransform.localPosition = localPoint;
        selfPos = localPoint;
    }

    public void Play() {
        text.color = defaultTextColor;
        if( BatteryMode.GetCurrentBatteryMode() == BatteryMode.MODE.NORMAL ) {
            utAlpha.Reset();
            utAlpha.from = 1f;
            utAlpha.to = 0f;
            utAlpha.duration = alphaDuration;
            // With the defaults the delay is 0.1 + 0.7 - 0.3 = 0.5 s, so the fade ends as the rise
            // ends at 0.8 s; outside NORMAL battery mode there is no fade.
            utAlpha.delay = scaleDuration + moveDuration - alphaDuration;
            utAlpha.Play( PlayDirection.Forward );
        }

        rectTransform.localScale = scaleFrom;
        rectTransform.DOScale( scaleTo.x, scaleDuration ).SetEase( DG.Tweening.Ease.Linear ).
        OnComplete( () => {
        rectTransform.DOLocalMoveY(moveY, moveDuration ).SetEase( DG.Tweening.Ease.Linear ).SetRelative().
        OnComplete( () => {
            // Unity's == treats a destroyed object as null, so an instance destroyed mid-tween is
            // not released to the pool.
            if( this != null && gameObject != null ) {
                ObjectPool.instance.ReleaseGameObject( gameObject );
            }
        } );
        } );
    }
}
