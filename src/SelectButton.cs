/*
 * A Unity UI slot that shows an icon with an optional frame, background, text, rarity markers and
 * level-up mark, and passes clicks to a callback the caller supplies. SetId records which id is
 * shown and, when asked, plays a scale pop through the uTweenScale. SetEmpty and HideAll switch
 * parts off, while SetImage switches most of them back on. StartShake and StopShake drive the
 * uTweenRotation for a looping wobble.
 */
using UnityEngine;
using UnityEngine.UI;
using uTools;
using System;

public class SelectButton : MonoBehaviour
{
    public Button button;
    public Image image;
    public Image bgImage;
    public Image frameImage;
    public Text text;

    [HideInInspector]
    public int id = -1;

    public GameObject rarityNode;
    public GameObject rarityImageObj;

    public uTweenRotation utRotation;
    public uTweenScale utScale;

    public int				frameId;
    public bool				isFlip;
    public Image costImage;

    public GameObject lvUpMarkObj;

    public Action<GameObject> clickCallback;

    private void Awake()
    {
        id = -1;
        this.lvUpMarkObj.SetActive(false);
    }

    public void SetId(int _id,bool isPlayChnageAnimaiton = false)
    {
        // Example with the flag true: going from -1 to 5 plays nothing, 5 to 7 plays the pop, and
        // 5 to 5 or 5 to 0 play nothing. In every case the new id is stored.
        bool isMove = (id == -1);
        bool isChange = (id != _id);
        bool isEmpty = (_id == 0);

        if (isPlayChnageAnimaiton && !isMove)
        {
            if (isChange && !isEmpty)
            {
                PlayChangeAnimation();
            }
        }
        id = _id;
    }

    public void SetText(string body)
    {
        this.text.gameObject.SetActive(true);
        this.text.text = body;
    }

    public void SetImage(Sprite sprite)
    {
        this.image.gameObject.SetActive(true);
        this.image.sprite = sprite;
        var scale = this.image.transform.localScale;
        // isFlip mirrors the icon by negating only the x scale, so the y and z scale stay as they
        // were.
        scale.x = (isFlip == false) ? 1.0f : -1.0f;
        this.image.transform.localScale = scale;
        this.frameImage.gameObject.SetActive(true);
        this.rarityNode.gameObject.SetActive(true);
        this.text.gameObject.SetActive(true);
    }

    public void SetFrameImage(Sprite sprite)
    {
        this.frameImage.sprite = sprite;
        this.frameImage.gameObject.SetActive(true);
    }
    
    public void SetBgImage(Sprite sprite)
    {
        this.bgImage.sprite = sprite;
        this.bgImage.gameObject.SetActive(true);
    }

    public void SetEmpty()
    {
        this.image.sprite = Resources.Load<Sprite>("Sprite/servant_icon/servant_icon_null");
        var scale = this.image.transform.localScale;
        // The x scale is reset here so that an icon flipped by SetImage does not stay mirrored on
        // the empty sprite.
        scale.x = 1.0f;
        this.image.transform.localScale = scale;
        this.frameImage.gameObject.SetActive(false);
        this.bgImage.gameObject.SetActive(false);
        this.rarityNode.gameObject.SetActive(false);
        this.text.gameObject.SetActive(false);

        this.lvUpMarkObj.SetActive(false);
    }

    public void SetRarity(int rarity)
    {
        this.rarityNode.gameObject.SetActive(true);
        int count = 0;
        // The first child of rarityNode is kept as the visible marker and every later child is
        // destroyed. Unity defers Destroy to the end of the frame, so the loop still sees every
        // child.
        foreach (Transform tran in this.rarityNode.transform)
        {
            count++;
            if (count > 1)
            {
                GameObject.Destroy(tran.gameObject);
            }
        }

        // Example: rarity 3 leaves the kept child plus two clones, three markers in all. A rarity
        // of 1 or less adds nothing and leaves one.
        int cloneCount = rarity - 1;
        for (int i = 0; i < cloneCount; ++i)
        {
            var obj = GameObject.Instantiate(this.rarityImageObj);
            obj.transform.SetParent(this.rarityNode.transform, false);
        }
    }

    public void HideAll()
    {
        this.image.gameObject.SetActive(false);
        this.frameImage.gameObject.SetActive(false);
        this.bgImage.gameObject.SetActive(false);
        this.rarityNode.gameObject.SetActive(false);
        this.text.gameObject.SetActive(false);
    }

    public void SetInteractable(bool flag)
    {
        this.button.interactable = flag;
        // The uButtonScale press effect is optional and is switched on or off together with the
        // button.
        var buttonScale = GetComponent<uButtonScale>();
        if (buttonScale != null)
        {
            buttonScale.enabled = flag;
        }
    }

    public void OnClick()
    {
        if (this.clickCallback != null)
        {
            this.clickCallback(this.gameObject);
        }
    }

    public void StartShake()
    {
        this.utRotation.Reset();
        // Each call picks a z angle near ±1 and a duration near 0.1 s, so buttons started together
        // differ slightly.
        this.utRotation.from = new Vector3(0,0f, UnityEngine.Random.Range(-1.1f, -0.9f));
        this.utRotation.to = new Vector3(0, 0f, UnityEngine.Random.Range(0.9f, 1.1f));
        this.utRotation.duration = UnityEngine.Random.Range(0.09f, 0.11f);
        this.utRotation.loopStyle = uTools.LoopStyle.PingPong;
        this.utRotation.easeType = uTools.EaseType.punch;
        this.utRotation.Play(PlayDirection.Forward);
    }

    public void StopShake()
    {
        // The range is set to zero and the loop to Once without calling Play.
        this.utRotation.Reset();
        this.utRotation.from = new Vector3(0f, 0f, 0f);
        this.utRotation.to = new Vector3(0f, 0f, 0f);
        this.utRotation.loopStyle = uTools.LoopStyle.Once;
    }

    void PlayChangeAnimation()
    {
        this.utScale.Reset();
        // The pop shrinks the slot from 1.5x to normal size over 0.6 s, with an easeOutBack
        // overshoot.
        this.utScale.from = new Vector3(1.5f, 1.5f, 1.5f);
        this.utScale.to = new Vector3(1.0f, 1.0f, 1.0f);
        this.utScale.duration = 0.6f;
        this.utScale.loopStyle = uTools.LoopStyle.Once;
        this.utScale.easeType = uTools.EaseType.easeOutBack;
        this.utScale.Play(PlayDirection.Forward);
    }
}
