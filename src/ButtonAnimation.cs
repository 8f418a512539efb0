/*
 * Gives a UI button press feedback with DOTween tweens chosen by buttonType. NORMAL and ICON
 * buttons squash or shrink on pointer down, and both pointer up and pointer exit return them to
 * their rest scale, so dragging off a held button still restores it. GLOBAL buttons instead play a
 * sound and hop up and back down in one chained move. isAnimating is the only state shared between
 * calls, and Start must find both a RectTransform and a Button on the same object.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using uTools;

public class ButtonAnimation : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler {
    public enum BUTTON_TYPE {
        NORMAL,
        GLOBAL,
        ICON,
    }
    public BUTTON_TYPE buttonType;
    private RectTransform tweenTarget;
    private Button selfButton;

    // 通常ボタン専用設定.
    private Vector3 normalDownScale = new Vector3( 1.2f, 0.7f, 1f );
    /// <summary>
    /// Press widens the button to 1.2 and flattens it to 0.7 over 0.4 s; OutBack overshoots
    /// slightly past that shape before settling.
    /// </summary>
    private float normalDownDuration = 0.4f;
    private Ease normalDownEaseType = DG.Tweening.Ease.OutBack;
    private Vector3 normalUpScale = new Vector3( 1f, 1f, 1f );
    private float normalUpDuration = 1f;
    private Ease normalUpEaseType = DG.Tweening.Ease.OutElastic;

    // 下部メニュー専用設定.
    private float globalUpMoveY = 40f;
    /// <summary>
    /// Both moves are relative, so the +40 hop and the -40 return cancel out and the button ends at
    /// its starting local Y.
    /// </summary>
    private float globalUpDuration = 0.15f;
    private Ease globalUpEaseType = DG.Tweening.Ease.InSine;
    private float globalDownMoveY = -40f;
    private float globalDownDuration = 0.2f;
    private Ease globalDownEaseType = DG.Tweening.Ease.OutSine;

    // アイコンボタン専用設定.
    private Vector3 iconDownScale = new Vector3( 0.9f, 0.9f, 0.9f );
    private float iconDownDuration = 0.2f;
    private Ease iconDownEaseType = DG.Tweening.Ease.OutBack;
    private Vector3 iconUpScale = new Vector3( 1f, 1f, 1f );
    private float iconUpDuration = 0.2f;
    private Ease iconUpEaseType = DG.Tweening.Ease.OutElastic;

    /// <summary>
    /// Only the GLOBAL hop sets this; it blocks every new press until the return move's OnComplete
    /// clears it.
    /// </summary>
    private bool isAnimating;

    // Use this for initialization
    private void Start () {
        tweenTarget = GetComponent< RectTransform >();
        selfButton = GetComponent< Button >();

        // Destroy(this) removes only this component, so the button keeps working without
        // animation.
        if( tweenTarget == null || selfButton == null ) {
            Destroy( this );
        }
    }

    public void OnPointerDown(PointerEventData eventData) {
        // A non-interactable button gets no press animation, and every press is ignored while a
        // GLOBAL hop is running.
        if( isAnimating == true || selfButton.interactable == false ) {
            return;
        }

        switch( buttonType ) {
            case BUTTON_TYPE.NORMAL :
                Scale( normalDownScale, normalDownDuration, normalDownEaseType );
                break;

            case BUTTON_TYPE.ICON :
                Scale( iconDownScale, iconDownDuration, iconDownEaseType );
                break;

            case BUTTON_TYPE.GLOBAL :
                AudioManager.Instance.PlaySe( "cursor10" );

                // 下部メニュー特殊処理.
                isAnimating = true;
                // The up move takes 0.15 s with InSine, and only its OnComplete starts the 0.2 s
                // return, so isAnimating stays true for the whole 0.35 s.
                tweenTarget.DOLocalMoveY( globalUpMoveY, globalUpDuration ).SetEase( globalUpEaseType ).SetRelative ().OnComplete( () => {
                    tweenTarget.DOLocalMoveY( globalDownMoveY, globalDownDuration ).SetEase( globalDownEaseType ).SetRelative().OnComplete( () => {
                        isAnimating = false;
                    } );
                } );
                break;
        }
    }

    public void OnPointerExit(PointerEventData eventData)  {
		// Restores the rest scale without a sound when the pointer leaves mid-press; GLOBAL needs
		// nothing here because its hop finishes on its own.
		switch( buttonType ) {
			case BUTTON_TYPE.NORMAL :
            Scale( normalUpScale, normalUpDuration, normalUpEaseType );
            break;
			
			case BUTTON_TYPE.ICON :
            Scale( iconUpScale, iconUpDuration, iconUpEaseType );
            break;

        case BUTTON_TYPE.GLOBAL :
            // 下部メニュー特殊処理.
            break;
		}
    }
	
	public void OnPointerUp(PointerEventData eventData) {
		// Same restore as pointer exit plus the release sound; isAnimating is not checked here.
		switch( buttonType ) {
			case BUTTON_TYPE.NORMAL :
            AudioManager.Instance.PlaySe( "cursor7" );
            Scale( normalUpScale, normalUpDuration, normalUpEaseType );
            break;
			
			case BUTTON_TYPE.ICON :
            AudioManager.Instance.PlaySe( "cursor7" );
            Scale( iconUpScale, iconUpDuration, iconUpEaseType );
            break;
			
			case BUTTON_TYPE.GLOBAL :
            // 下部メニュー特殊処理.
            break;
		}
    }

    private void Scale( Vector3 to , float duration, Ease easeType = Ease.Linear ) {
        // Only X and Y are tweened, so the z of the target (such as the icon's 0.9) has no effect;
        // both axes share duration and ease and stay in step.
        tweenTarget.DOScaleX( to.x, duration ).SetEase( easeType );
        tweenTarget.DOScaleY( to.y, duration ).SetEase( easeType );
    }
}
