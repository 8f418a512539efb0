/*
 * Plays a scripted story scene row by row: each row can swap the character, music, background and
 * effect, then its body text is revealed one step at a time while inline bracket tags such as
 * [wait=1] or [bg=name] run commands as they are reached. Update drives a state machine, and
 * fades, tap waits and choice waits hold the state until a coroutine, a click or StorySelectPanel
 * calling JumpToLabel moves it on. Character faces are Spine slots whose sprite changes at random
 * while text types and goes back to a waiting face at pauses. Running past the last row fades out
 * and ends the scene through SceneManager.OnStoryEnd.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using Spine.Unity.Modules;
using Spine;
using uTools;
using Parameter;

/// <summary>
/// ストーリー関連の管理
/// </summary>
public class StoryManager : MonoBehaviour
{
    /// <summary>
    /// Update's dispatch key: FADE_IN and FADE_OUT are requests that Update turns into a coroutine,
    /// while STATE_CHANGE_WAITING and CHOICE_WAITING make Update do nothing until other code
    /// assigns a new state.
    /// </summary>
    public enum STATE
    {
        NONE,
        FADE_IN,
        FADE_OUT,
        DISP_TEXT,
        TAP_WAITING,
        SCENE_CHANGE,
        STATE_CHANGE_WAITING,
        CHOICE_WAITING,
    }

    /// <summary>
    /// Which face slot the current Spine character has; NONE turns every face-sprite method into a
    /// no-op.
    /// </summary>
    private enum FACE_TYPE
    {
        NONE,
        MAGAO,
        MUJAKI,
    }

    public STATE state { get; set; }

    /// <summary>
    /// Slot names searched on the character skeleton, both to decide the face type and to attach
    /// face sprites.
    /// </summary>
    private const string MAGAO_FACE_SLOT = "magaoFace";
    private const string MUJAKI_FACE_SLOT = "mujakiFace";

    public Text messageText;
    public GameObject cursorImage;
    public Image fadeCover;
    public Image bgImage;
    public AudioSource textAudio;
    public GameObject effectObj;
    public Sprite magaoWaitingFace;

	/// <summary>
	/// Candidates for the typing face; one is drawn for each visible character and never the sprite
	/// already shown.
	/// </summary>
	public List<Sprite> magaoRandomFaceList;
    public Sprite mujakiWaitingFace;
    public List<Sprite> mujakiRandomFaceList;
    /// <summary>
    /// Starts at -1 so the first _progressStoryData call lands on row 0, which is also the only row
    /// that fades in.
    /// </summary>
    private int dataIndex = -1;
    private List<StoryData> storyDataList;
    private StoryData currentStoryData;
    private string currentTextData;

    /// <summary>
    /// Seconds between revealed characters; the textSpeed tag overwrites it for the rest of the
    /// scene.
    /// </summary>
    public float textDispSec = 0.035f;
    /// <summary>
    /// dispText holds what has been revealed so far, and dispTextCount is the read position in
    /// currentTextData, counting tag characters too.
    /// </summary>
    private string dispText;
    private int dispTextCount;
    /// <summary>
    /// Accumulates frame time; it is reset to 0 after each visible character and set negative by
    /// the wait tag to add a pause.
    /// </summary>
    private float timer;
    private float waitSpineTimer;

    private GameObject charaObject;
	private GameObject facePosObj;
    private SkeletonAnimation skeletonAnimation;
	private StorySelectPanel storySelectPanel;

    /// <summary>
    /// Set by the voiceFlag tag; configSeValue comes from the SE config in Awake, and both must be
    /// true for the typing blip to play.
    /// </summary>
    private bool isPlayVoice = true;
    private bool configSeValue = true;
	/// <summary>
	/// The waitSpine tag raises isWaitSpine and holds the text until isCurrentSpineEnd, set by the
	/// Spine Complete callback, becomes true.
	/// </summary>
	private bool isWaitSpine = false;
    private bool isCurrentSpineEnd = true;

    private float voicePitch = 1.0f;
    private FACE_TYPE currentFaceType = FACE_TYPE.NONE;
    private Sprite currentFaceSprite;

    /// <summary>
    /// The fade cover starts opaque, white for a PRESTAGE story and black otherwise, and any
    /// playing BGM stops so the story rows choose their own music.
    /// </summary>
    private void Awake()
    {
        BatteryMode.SetBatteryMode(BatteryMode.MODE.HIGH);
        fadeCover.gameObject.SetActive(true);
        fadeCover.color = SceneManager.Instance.GetPlayingStoryFromType() == "PRESTAGE" ? Color.white : Color.black;
        configSeValue = !Config.GetDisableFlag(Config.CONFIG_TYPE.SE);

        AudioManager.Instance.StopBgmImmediately();
    }

	/// <summary>
	/// Loads the rows and moves to row 0, which starts the opening fade; in debug skip mode the
	/// state is overwritten with SCENE_CHANGE so the next Update ends the story.
	/// </summary>
	void Start ()
	{
        storyDataList = SceneManager.Instance.GetPlayingStoryData();

		// カーソル消す
		_hideTapCursor();

        // ストーリー送る
		_progressStoryData();
        
        if( Define.DEBUG_MODE )
        {
            if( Define.DEBUG_SKIP_MODE )
            {
                state = STATE.SCENE_CHANGE;
            }
        }
    }

	void Update ()
	{
        Debug.Log("StoryState:" + state);

        // FADE_IN and FADE_OUT switch to STATE_CHANGE_WAITING before starting their coroutine, so
        // it is started only once; the coroutine sets the next state when done.
        switch (state)
        {
            case STATE.FADE_IN:
                state = STATE.STATE_CHANGE_WAITING;
                StartCoroutine(_fadeIn());
                break;
            case STATE.FADE_OUT:
                state = STATE.STATE_CHANGE_WAITING;
                StartCoroutine(_fadeOut());
                break;
            case STATE.DISP_TEXT:
                _dispText();
                break;
            case STATE.TAP_WAITING:
                // A left click or touch in this state hides the cursor and loads the next row,
                // which clears the message.
                if( Input.GetMouseButtonDown(0) )
                {
                    _hideTapCursor();

                    _progressStoryData();
                }
                break;
            // Nothing advances here; a StorySelectPanel button calling JumpToLabel sets DISP_TEXT.
            case STATE.CHOICE_WAITING:
                break;
            // OnStoryEnd is called on every frame that this state lasts.
            case STATE.SCENE_CHANGE:
                SceneManager.Instance.OnStoryEnd();
                break;
        }
	}

    /// <summary>
    /// Advances the current row by at most one step per call, either one tag run or one visible
    /// character revealed, gated by timer against textDispSec. Example: with textDispSec 0.035 at
    /// 60 fps (about 0.0167 s per frame) the timer reaches 0.05 on the third frame, so a character
    /// appears every third frame.
    /// </summary>
    private void _dispText()
    {
        timer += Time.deltaTime;

        if( timer < textDispSec )
        {
            return;
        }

        // Held here until the Spine Complete callback fires; the frame that clears the flag
        // returns without reading, so the next step comes on a later call.
        if( isWaitSpine )
        {
            if( !isCurrentSpineEnd )
            {
                return;
            }
            isWaitSpine = false;
            return;
        }

        // The read position has passed the whole body, trailing tags included.
        if( dispTextCount >= currentTextData.Length )
        {
            // 表示してるテキストが無い場合にはタップを待たないで次へ
            if( dispText.Length > 0 )
            {
                _resetFaceSprite();
                _showTapCursor();

                state = STATE.TAP_WAITING;
            }
            else
            {
                _progressStoryData();
            }

            return;
        }

        var text = currentTextData.Substring( dispTextCount, 1 );
        dispTextCount++;

        switch( text )
        {
            // Reads a tag up to the closing bracket: spaces are dropped, characters before '='
            // form the tag and those after form the parameter, so [bg = room01] gives tag bg and
            // parameter room01. Tags do not reset timer, so consecutive tags run one per frame
            // without the typing delay.
            case "[":
                var tag = string.Empty;
                var param = string.Empty;
                var keyValue = "tag";

                var tagLoopFlag = true;
                while( tagLoopFlag )
                {
                    var tagText = currentTextData.Substring( dispTextCount, 1 );
                    dispTextCount++;
        
                    switch( tagText )
                    {
                        case "=":
                            keyValue = "param";
                            break;
                        case " ":
                            break;
                        case "]":
                            tagLoopFlag = false;
                            break;
                        default:
                            if( keyValue == "tag" )
                            {
                                tag += tagText;
                            }
                            else
                            {
                                param += tagText;
                            }
                            break;
                    }
                }

                switch( tag )
                {
                    case "wait":
                        // A negative timer delays the next step: [wait=1.5] sets -1.5, so about
                        // 1.5 s plus textDispSec pass before anything else is read.
                        var timeSec = float.Parse( param, System.Globalization.CultureInfo.InvariantCulture );
                        timer = timeSec * -1;
                        _resetFaceSprite();
                        break;
                    case "bg":
                        bgImage.sprite = Resources.Load<Sprite>( "Sprite/bg_story/" + param );
                        break;
                    case "effect":
                        // Only one effect object exists at a time; the previous one is destroyed
                        // before the new prefab is instantiated.
                        if ( effectObj != null )
                        {
                            Destroy( effectObj );
                            effectObj = null;
                        }
                        effectObj = Instantiate( Resources.Load<GameObject>( "Prefab/story_effect/" + param ) );
                        break;
                    case "chara":
                        _updateCharaObj( param );
                        break;
                    case "se":
                        AudioManager.Instance.PlaySe( param );
                        break;
                    case "bgm":
                        AudioManager.Instance.PlayBgm( param );
                        break;
                    case "bgmFadeOut":
                        AudioManager.Instance.StopBgm( 0 );
                        break;
                    case "bgmCrossFade":
                        AudioManager.Instance.PlayBgmCrossFade( param );
                        break;
                    case "bgmStop":
                        AudioManager.Instance.StopBgmImmediately();
                        break;
                    case "fadeOut":
                        state = STATE.FADE_OUT;
                        break;
                    case "fadeIn":
                        state = STATE.FADE_IN;
                        break;
                    case "storyEnd":
                        state = STATE.SCENE_CHANGE;
                        break;
                    case "selectPanel":
                        // Starts a choice: the panel prefab is instantiated from Prefab/ui with
                        // its button captions cleared, and the following select tags fill it.
                        storySelectPanel = Instantiate( (GameObject)Resources.Load( "Prefab/ui/" + param ) ).GetComponent<StorySelectPanel>();
                        storySelectPanel.ClearButtonTitle();
                        break;
                    case "selectButtonTitle":
                        // Comma-separated string master keys, looked up in order and assigned to
                        // buttons by index; [selectButtonTitle=A,B] sets captions for buttons 0
                        // and 1.
                        if( storySelectPanel != null )
                        {
                            param = param.Replace(" ", string.Empty);
                            var stringArray = param.Split(new char[]{','} );
                            var titleList = new List<string>();
                            foreach( var item in stringArray ) titleList.Add( StringMasterManager.Instance.Get( item ) );
                            storySelectPanel.SetButtonTitleList( titleList );
                        }
                        break;
                    case "selectJumpLabel":
                        // Comma-separated labels aligned by index with the button captions; the
                        // clicked button's label is passed to JumpToLabel.
                        if( storySelectPanel != null )
                        {
                            param = param.Replace(" ", string.Empty);
                            var stringList = new List<string>();
                            stringList.AddRange( param.Split(new char[]{','} ) );
                            storySelectPanel.SetJumpLabelList( stringList );
                        }
                        break;
                    case "selectWait":
	                    // The panel keeps running on its own and the reference is dropped, so
	                    // further select tags need a new selectPanel first; text stops in
	                    // CHOICE_WAITING until a button is clicked.
	                    storySelectPanel = null;
                        _resetFaceSprite();
                        state = STATE.CHOICE_WAITING;
                        break;
                    case "jumpLabel":
                        // Moves to the first later row containing [label=name]; the rest of this
                        // row is not shown.
                        JumpToLabel( param );
                        break;
                    case "label":
                        // Only a marker that JumpToLabel searches for; reaching it while typing
                        // does nothing.
                        break;
                    case "textSpeed":
                        textDispSec = float.Parse( param, System.Globalization.CultureInfo.InvariantCulture );
                        break;
                    case "voiceFlag":
                        isPlayVoice = bool.Parse( param );
                        break;
                    case "textReset":
                        messageText.text = string.Empty;
                        break;
                    // Loads the next row at once without waiting for a tap, discarding the current
                    // message.
                    case "skipTap":
                        _hideTapCursor();
                        _progressStoryData();
                        break;
                    case "voicePitch":
                        voicePitch = float.Parse(param, System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    case "waitSpine":
                        isWaitSpine = true;
                        break;
                    case "loop":
					    // Holds the row in CHOICE_WAITING, where Update does nothing, so the scene
					    // stays as it is until some code assigns a new state.
					    state = STATE.CHOICE_WAITING;
                        break;
                    case "skip":
                        // Like skipTap, but the tap cursor's visibility is left as it is.
                        _progressStoryData();
                        break;
                }
            break;
            default:
                // dispTextCount was already advanced, so this takes the same character as text.
                dispText += currentTextData.Substring( dispTextCount - 1, 1 );

                //フォントサイズ等でテキストが揺れすぎないように、非表示のdispTextを残しておく
                string dispTextExceptTag = GetExceptTagText(currentTextData.Substring(dispTextCount));
                // The rest of the row, with tags stripped, is appended as rich text in a
                // zero-alpha colour, so the label lays out and wraps as if the whole line were
                // already there.
                messageText.text = dispText + "<color=#FFF0>" + dispTextExceptTag + "</color>";

                timer = 0;
                // Newlines count toward dispText.Length but neither play the blip nor change the
                // face.
                if ( text != "\n" )
                {
                    // Every second revealed character plays the blip; with voicePitch 1.0 the
                    // pitch is drawn between 0.9 and 1.1.
                    if ( dispText.Length % 2 == 0 && isPlayVoice && configSeValue )
                    {
                        textAudio.pitch = UnityEngine.Random.Range( voicePitch - 0.1f, voicePitch + 0.1f );
                        textAudio.PlayOneShot( textAudio.clip );
                    }
                    _updateFaceSprite();
                }
                break;
        }
    }

    /// <summary>
    /// まだ表示してないテキストからタグの中にある文字列を除く
    /// </summary>
    string GetExceptTagText(string beforeText)
    {
        string newText = string.Empty;
        bool currentTag = false;

        for (int i = 0; i < beforeText.Length; i++)
        {
            string beforeTextPart = beforeText.Substring(i, 1);

            switch (beforeTextPart)
            {
                case "[":
                    currentTag = true;
                    continue;
                case "]":
                    currentTag = false;
                    continue;
            }

            if (!currentTag)
            {
                newText = newText + beforeTextPart;
            }
        }

        return newText;
    }

    /// <summary>
    /// Clears the message and moves to the next row. Non-empty columns are applied before typing
    /// starts: chara_prefab swaps the character, bgm is either a keyword (stop, pause, resume,
    /// fadeout) or a track name, and bg_sprite and effect_prefab load from Resources; an empty
    /// column keeps what is already shown.
    /// </summary>
    private void _progressStoryData()
    {
        Debug.Log( "_progressStoryData:" + storyDataList.Count );

        _resetDispText();

        dataIndex++;
        // Same as dataIndex < storyDataList.Count.
        if( storyDataList.Count >= dataIndex + 1 )
        {
            currentStoryData = storyDataList[dataIndex];
            currentTextData = currentStoryData.body;

            if ( currentStoryData.chara_prefab != string.Empty )
            {
                _updateCharaObj(currentStoryData.chara_prefab);
            }

            if ( currentStoryData.bgm != string.Empty )
            {
                switch (currentStoryData.bgm)
                {
                    case "stop":
                        AudioManager.Instance.StopBgmImmediately();
                        break;
                    case "pause":
                        AudioManager.Instance.PauseBgm();
                        break;
                    case "resume":
                        AudioManager.Instance.FadeResumeBgm();
                        break;
                    case "fadeout":
                        AudioManager.Instance.StopBgm(0);
                        break;
                    default:
                        AudioManager.Instance.PlayBgm( currentStoryData.bgm );
                        break;
                }
            }

            if ( currentStoryData.bg_sprite != string.Empty )
            {
                bgImage.sprite = Resources.Load<Sprite>( "Sprite/bg_story/" + currentStoryData.bg_sprite );
            }

            if ( currentStoryData.effect_prefab != string.Empty )
            {
                if ( effectObj != null )
                {
                    Destroy( effectObj );
                    effectObj = null;
                }
                effectObj = Instantiate( Resources.Load<GameObject>( "Prefab/story_effect/" + currentStoryData.effect_prefab ) );
            }

            // Only row 0 fades in; later rows start typing on the next Update.
            if( dataIndex == 0 )
            {
                state = STATE.STATE_CHANGE_WAITING;
                StartCoroutine( _fadeIn() );
            }
            else
            {
                state = STATE.DISP_TEXT;
            }
        }
        else
        {
            // Past the last row: the music fades out, then the screen fades out and the coroutine
            // ends by setting SCENE_CHANGE.
            AudioManager.Instance.StopBgm( 0 );

            state = STATE.STATE_CHANGE_WAITING;
            StartCoroutine( _fadeOut( STATE.SCENE_CHANGE ) );
        }
    }

    /// <summary>
    /// Zeroing timer means the first character of a new row waits a full textDispSec.
    /// </summary>
    private void _resetDispText()
    {
        timer = 0;
        dispTextCount = 0;
        dispText = string.Empty;
        messageText.text = string.Empty;
    }

    /// <summary>
    /// Reports the choice to analytics, then scans the rows after the current one, reading only
    /// their tags, until it finds [label=labelName]. Typing resumes in that row just after the tag,
    /// with an empty message. Scanned rows only have their body read, so their character, bgm,
    /// background and effect columns are not applied. If no row matches, the state becomes
    /// SCENE_CHANGE.
    /// </summary>
    public void JumpToLabel(string labelName)
    {
        AnalyticsManager.Instance.SendEvent( "StoryChoice", "story_id", "id" + SceneManager.Instance.GetPlayingStoryId(), "choice", labelName, AnalyticsManager.SEND_TYPE.GOOGLE );

        while (true)
        {
            _resetDispText();

            // Incrementing before the first scan means a label in the current row is never a
            // target.
            dataIndex++;

            if (storyDataList.Count >= dataIndex + 1)
            {
                currentStoryData = storyDataList[dataIndex];
                currentTextData = currentStoryData.body;

                while (true)
                {
                    if (dispTextCount >= currentTextData.Length)
                    {
                        break;
                    }

                    var text = currentTextData.Substring(dispTextCount, 1);
                    dispTextCount++;

                    if (text == "[")
                    {
                        var tag = string.Empty;
                        var param = string.Empty;
                        var keyValue = "tag";

                        var tagLoopFlag = true;
                        while (tagLoopFlag)
                        {
                            // Same tag grammar as _dispText: spaces are dropped and the text after
                            // '=' is the parameter.
                            var tagText = currentTextData.Substring(dispTextCount, 1);
                            dispTextCount++;

                            switch (tagText)
                            {
                                case "=":
                                    keyValue = "param";
                                    break;
                                case " ":
                                    break;
                                case "]":
                                    tagLoopFlag = false;
                                    break;
                                default:
                                    if (keyValue == "tag")
                                    {
                                        tag += tagText;
                                    }
                                    else
                                    {
                                        param += tagText;
                                    }
                                    break;
                            }
                        }

                        if (tag == "label" && param == labelName)
                        {
                            state = STATE.DISP_TEXT;
                            return;
                        }
                    }
                }
            }
            else
            {
                state = STATE.SCENE_CHANGE;
                break;
            }
        }
    }

    /// <summary>
    /// Swaps the Spine character: the new prefab is instantiated at z = -1 before the old object is
    /// destroyed, and if the prefab is not found the current character stays in place.
    /// </summary>
    private void _updateCharaObj( string prefabName )
    {
        var charaPrefab = (GameObject)Resources.Load( "Prefab/chara_story/" + prefabName );
        if ( charaPrefab == null )
        {
			// storyのキャラは背景のみで表示されないキャラがいるので暫定
            Debug.Log( "Prefab/chara_story/" + prefabName + " is nothing." );
            return;
        }

        var pos = new Vector3( 0, 0, -1 );
        var newChara = Instantiate( charaPrefab, pos, Quaternion.identity );

        Destroy( charaObject );
        charaObject = newChara;

        skeletonAnimation = charaObject.GetComponentInChildren<SkeletonAnimation>();
        if ( skeletonAnimation != null )
        {
            // Until the Complete event fires, isCurrentSpineEnd stays false so a waitSpine tag
            // holds the text; a character without a skeleton never holds it.
            skeletonAnimation.state.Complete += OnCompleteSpineAnim;
            isCurrentSpineEnd = false;
        }
        else
        {
            isCurrentSpineEnd = true;
        }

        // The face type must be known before the reset, because the reset picks the waiting sprite
        // by type.
        _updateCurrentFaceType();
        _resetFaceSprite();
    }

    /// <summary>
    /// Spine Complete callback registered in _updateCharaObj; it releases any pending waitSpine.
    /// </summary>
    void OnCompleteSpineAnim(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        Debug.Log(string.Format("state : {0} , trackIndex : {1} , loopCount : {2}", state, trackIndex, loopCount));
        isCurrentSpineEnd = true;
    }

    /// <summary>
    /// Uses the first slot whose name matches a known face slot, and clears currentFaceSprite so
    /// the next random pick may choose any sprite.
    /// </summary>
    private void _updateCurrentFaceType()
    {
        currentFaceSprite = null;
        currentFaceType = FACE_TYPE.NONE;

        if( skeletonAnimation == null )
        {
            Debug.Log( "skeletonAnimation == null" );
            return;
        }

        foreach( var slot in skeletonAnimation.skeleton.slots )
        {
            switch( slot.Data.name )
            {
                case MAGAO_FACE_SLOT:
                    currentFaceType = FACE_TYPE.MAGAO;
                    return;
                case MUJAKI_FACE_SLOT:
                    currentFaceType = FACE_TYPE.MUJAKI;
                    return;
            }
        }
    }

    /// <summary>
    /// Shows the waiting face at pauses: wait tags, tap waits and choice waits.
    /// </summary>
    private void _resetFaceSprite()
    {
        if( skeletonAnimation == null ) return;

        switch( currentFaceType )
        {
            case FACE_TYPE.MAGAO:
                _setFaceSprite( magaoWaitingFace );
                break;
            case FACE_TYPE.MUJAKI:
                _setFaceSprite( mujakiWaitingFace );
                break;
        }
    }

    /// <summary>
    /// Picks a random sprite from the list for the face type and redraws until it differs from the
    /// one shown; Random.Range excludes its upper bound, so the index stays inside the list. With
    /// three sprites and index 1 shown, draws repeat until 0 or 2 comes up.
    /// </summary>
    private void _updateFaceSprite()
    {
        List<Sprite> spriteList = new List<Sprite> ();

        switch ( currentFaceType )
        {
            case FACE_TYPE.MAGAO:
                spriteList = magaoRandomFaceList;
                break;
            case FACE_TYPE.MUJAKI:
                spriteList = mujakiRandomFaceList;
                break;
            default:
                return;
        }

        Sprite sprite;

        while (true)
        {
            var index = UnityEngine.Random.Range( 0, spriteList.Count );
            if( spriteList[index] != currentFaceSprite )
            {
                sprite = spriteList[index];
                break;
            }
        }

        _setFaceSprite(sprite);
    }

    /// <summary>
    /// Attaches the sprite to the face slot through spine-unity's AttachUnitySprite with the
    /// Spine/Skeleton shader, and records it for the no-repeat check.
    /// </summary>
    private void _setFaceSprite( Sprite sprite )
    {
        string slotName = string.Empty;
        switch( currentFaceType )
        {
            case FACE_TYPE.MAGAO:
                slotName = MAGAO_FACE_SLOT;
                break;
            case FACE_TYPE.MUJAKI:
                slotName = MUJAKI_FACE_SLOT;
                break;
            default:
                return;
        }

        if( skeletonAnimation == null ) return;

        skeletonAnimation.skeleton.AttachUnitySprite( slotName, sprite, "Spine/Skeleton" );
        currentFaceSprite = sprite;
    }

    private void _showTapCursor()
    {
        cursorImage.SetActive( true );
    }

    private void _hideTapCursor()
    {
        cursorImage.SetActive( false );
    }

    /// <summary>
    /// Plays the cover's alpha tween forward, waits for its duration, then sets backState, which is
    /// DISP_TEXT by default.
    /// </summary>
    private IEnumerator _fadeIn(STATE backState = STATE.DISP_TEXT)
    {
        state = STATE.STATE_CHANGE_WAITING;

        fadeCover.GetComponent<uTweenAlpha>().Play(PlayDirection.Forward);
        yield return new WaitForSeconds(fadeCover.GetComponent<uTweenAlpha>().duration);
        state = backState;
    }

    /// <summary>
    /// Forces the cover black first, so a story that opened with a white cover still fades out
    /// through black, then plays the tween in reverse.
    /// </summary>
    private IEnumerator _fadeOut(STATE backState = STATE.DISP_TEXT)
    {
        state = STATE.STATE_CHANGE_WAITING;
        
        fadeCover.color = Color.black;
        fadeCover.GetComponent<uTweenAlpha>().Play(PlayDirection.Reverse);
        yield return new WaitForSeconds(fadeCover.GetComponent<uTweenAlpha>().duration);
        state = backState;
    }
    
}
