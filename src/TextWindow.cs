/*
 * A speech window on the player screen canvas. SetMessage puts the stored player name in place of
 * "[player]", fills in the text and sets the window height from it. The five-argument overload
 * also positions the window: beside the speaker's place in the camera view, at a side edge when
 * the speaker is off to one side, or near the bottom for the player's own window. Non-player
 * windows then tween toward the bottom. Each close sets the animator's "isEnd" flag and calls the
 * parent conductor's removeTalkWindow, so SetMessage must run first.
 */
using UnityEngine;
using UnityEngine.UI;
public class TextWindow : MonoBehaviour
{
    public Text characterName;
    public Text textMessage;
    public Image bg;
    public bool isDrive;
    public bool isFoceAuto;
    /// <summary>
    /// Seconds left before an automatic close; 0 means none is pending, and Update sets it back to
    /// 0 after closing this way.
    /// </summary>
    float lifeTime = 0;
    /// <summary>
    /// Seconds since the last SetMessage, checked by ForceEnd.
    /// </summary>
    float timeCnt;

    /// <summary>
    /// Extra height added to the text's preferred height when sizing the window and its background.
    /// </summary>
    [SerializeField] private float contentSizeoffset;
    [SerializeField] private bool isPlayer;
    [SerializeField] private Animator animator;
    [SerializeField] private Transform targetPosition;
    [SerializeField] private Camera mainCamera;
    private bool isInCamera = false;

    private EventConductor parent;

    // Start is called before the first frame update
    void Start()
    {
        AudioManager.Instance.PlaySE("serihuWindow", 1f);
    }

    // Update is called once per frame
    void Update()
    {
        this.transform.localRotation = Quaternion.Euler(0, 0, 0);
        timeCnt += Time.deltaTime;
        if (lifeTime != 0)
        {
            lifeTime -= Time.deltaTime;
            // When time runs out without isFoceAuto, nothing closes here and lifeTime keeps
            // falling below zero.
            if ((lifeTime <= 0)&& isFoceAuto)
            {
                animator.SetBool("isEnd", true);
                parent.removeTalkWindow(this);
                lifeTime = 0;
            }
        }


       

    }
    public bool ForceEnd()
    {
        // Example: 0.8 s after SetMessage this returns false and the window stays; from 1.5 s on
        // it closes and returns true.
        if (timeCnt < 1.5f)
        {
            return false;
        }

         animator.SetBool("isEnd", true);
        parent.removeTalkWindow(this);

        return true;
    }
    public void cancell()
    {

        animator.SetBool("isEnd", true);
        parent.removeTalkWindow(this);
    }

    public bool ForceEndFromNextWindow()
    {
            animator.SetBool("isEnd", true);
            parent.removeTalkWindow(this);
            return true;
        
   
    }

    public void SetMessage(string charaName, string message,float time,EventConductor conductor)
    {

                message = message.Replace("[player]", PlayerData.Instance.user["PlayerName"]);
            Debug.Log(message);

        textMessage.text = message;
        // Only heights change: with preferredHeight 120 and contentSizeoffset 40, the background
        // and the window become 160 high and keep their widths.
        bg.GetComponent<RectTransform>().sizeDelta = new Vector2(bg.GetComponent<RectTransform>().sizeDelta.x, textMessage.preferredHeight + contentSizeoffset);

        GetComponent<RectTransform>().sizeDelta = new Vector2(GetComponent<RectTransform>().sizeDelta.x, textMessage.preferredHeight + contentSizeoffset);

        characterName.text = charaName;
        lifeTime = time;

        parent = conductor;

        timeCnt = 0;
    }

    public void SetMessage(string charaName, string message, float time, EventConductor conductor,Transform targetPos)
    {

        // Unlike the four-argument overload, the token is replaced only when user data exists and
        // holds a PlayerName entry; otherwise "[player]" stays in the text.
        if (message.Contains("[player]") && PlayerData.Instance.user != null)
        {
            if (PlayerData.Instance.user.ContainsKey("PlayerName"))
            {
                message = message.Replace("[player]", PlayerData.Instance.user["PlayerName"]);
                Debug.Log(message);
                Debug.Log(PlayerData.Instance.user["PlayerName"]);
            }
           
        }
        isInCamera = false;
        textMessage.text = message == null ? "" : message;

        lifeTime = time;

        parent = conductor;

        targetPosition = targetPos;

        mainCamera = GameScene.instance.mainCamera;
      
        if (!isPlayer)
        {
            bg.GetComponent<RectTransform>().sizeDelta = new Vector2(bg.GetComponent<RectTransform>().sizeDelta.x, textMessage.preferredHeight + contentSizeoffset);
          
            GetComponent<RectTransform>().sizeDelta = new Vector2(GetComponent<RectTransform>().sizeDelta.x, textMessage.preferredHeight + contentSizeoffset);
           
        }

        if (isPlayer)
        {
            // The player window only grows: at height 100, with preferredHeight 90 and offset 30,
            // it becomes 120 and the text moves down 45. A shorter text keeps the 100.
            if ((textMessage.preferredHeight + contentSizeoffset) > GetComponent<RectTransform>().sizeDelta.y)
            {
                bg.GetComponent<RectTransform>().sizeDelta = new Vector2(bg.GetComponent<RectTransform>().sizeDelta.x, textMessage.preferredHeight + contentSizeoffset);

                GetComponent<RectTransform>().sizeDelta = new Vector2(GetComponent<RectTransform>().sizeDelta.x, textMessage.preferredHeight + contentSizeoffset);

                textMessage.transform.localPosition -= new Vector3(0, textMessage.preferredHeight / 2, 0);
            }
        }
            

        if (!isPlayer)
        {
            characterName.text = charaName;
            PositionAdjust();
        }
        else
        {
            // The player window keeps its fixed bottom spot, starts no tween and leaves its name
            // text as it is.
            PlayerAdjust();
        }

    }

    void PositionAdjust()
    {
       
        // Viewport x runs from 0 to 1 across the view; outside that range the speaker is beside
        // the view, and only its side is used.
        Vector2 camNormalizationPosition =mainCamera.WorldToViewportPoint(targetPosition.position);

        if(camNormalizationPosition.x < 0 || camNormalizationPosition.x > 1)
        {
            SimpleAdjust();
            TweenStart();
            return;
        }
        isInCamera = true;
        Vector2 canvasSize = PlayerScreenCanvas.instance.GetComponent<Canvas>().GetComponent<RectTransform>().sizeDelta;
    
        float halfWindowX = GetComponent<RectTransform>().sizeDelta.x / 2;
        float halfWindowY = GetComponent<RectTransform>().sizeDelta.y / 2;

        // Converts viewport to canvas-centred coordinates: on a 977.8 × 550 canvas, viewport
        // (0.75, 0.5) becomes about (244.4, 0).
        Vector2 adjustPos = new Vector2(canvasSize.x * camNormalizationPosition.x - (canvasSize.x / 2), canvasSize.y * camNormalizationPosition.y - (canvasSize.y / 2) );

        // The four clamps keep the whole window on the canvas: on that canvas a 300-wide window
        // goes no further right than 488.9 − 150 = 338.9.
        if (adjustPos.x > (canvasSize.x / 2)-halfWindowX)
        {
            adjustPos = new Vector2((canvasSize.x / 2) - halfWindowX, adjustPos.y);
        }

        if (adjustPos.x < -(canvasSize.x / 2)+ halfWindowX)
        {
            adjustPos = new Vector2(-(canvasSize.x / 2) + halfWindowX, adjustPos.y);
        }


        if (adjustPos.y > (canvasSize.y / 2) - halfWindowY)
        {
            adjustPos = new Vector2(adjustPos.x, (canvasSize.y / 2) - halfWindowY);
        }

        if (adjustPos.y < -(canvasSize.y / 2) + halfWindowY)
        {
            adjustPos = new Vector2(adjustPos.x, -(canvasSize.y / 2) + halfWindowY);
        }

        transform.localPosition = adjustPos;
        TweenStart();
    }

    void SimpleAdjust()
    {
        // The speaker's offset from the camera, and the camera's forward turned a quarter toward
        // its left, both on the horizontal x-z plane; the sign of their dot product tells which
        // side the speaker is on.
        var characterNormalizePosition = new Vector2(targetPosition.position.x - mainCamera.transform.position.x,targetPosition.position.z-mainCamera.transform.position.z);
        var cameraVerticalVector = new Vector2(-mainCamera.transform.forward.z,mainCamera.transform.forward.x);

        var dotResult = Vector2.Dot(characterNormalizePosition,cameraVerticalVector);

        Debug.Log(cameraVerticalVector);

        Vector2 canvasSize = PlayerScreenCanvas.instance.GetComponent<Canvas>().GetComponent<RectTransform>().sizeDelta;

        float halfWindowX = GetComponent<RectTransform>().sizeDelta.x / 2;
        float halfWindowY = GetComponent<RectTransform>().sizeDelta.y / 2;

        // A negative dot means the speaker is to the camera's right, so the window sits flush with
        // the right edge; otherwise it goes to the left edge, with y unchanged.
        if (dotResult < 0)
        {
            transform.localPosition = new Vector3(canvasSize.x / 2 - halfWindowX, transform.localPosition.y, 0);
        }
        else
        {
            transform.localPosition = new Vector3(-canvasSize.x / 2 + halfWindowX, transform.localPosition.y, 0);
        }

    }

    void PlayerAdjust()
    {
        Vector2 canvasSize = PlayerScreenCanvas.instance.GetComponent<Canvas>().GetComponent<RectTransform>().sizeDelta;
        float halfWindowX = GetComponent<RectTransform>().sizeDelta.x / 2;
        float halfWindowY = GetComponent<RectTransform>().sizeDelta.y / 2;



        // Centred, with its bottom edge a twentieth of the canvas height above the canvas bottom:
        // on a 550-high canvas, a 160-high window sits at y = −275 + 27.5 + 80 = −167.5.
        transform.localPosition = new Vector3(0,-canvasSize.y/2+canvasSize.y/20 + halfWindowY, 0);
    }

    void TweenStart()
    {

        Vector2 canvasSize = PlayerScreenCanvas.instance.GetComponent<Canvas>().GetComponent<RectTransform>().sizeDelta;

        float halfWindowX = GetComponent<RectTransform>().sizeDelta.x / 2;
        float halfWindowY = GetComponent<RectTransform>().sizeDelta.y / 2 +(canvasSize.y/20);

        var pos = transform.localPosition.x;
        var radAngle = Mathf.Atan2(transform.localPosition.y, pos);
        var angle = Random.Range(radAngle -0.7f, radAngle + 0.7f);


        // The tween aims at the bottom centre, clamped with the same bottom margin: on a 550-high
        // canvas, a 160-high window ends at (0, −167.5).
        Vector2 targetPos = new Vector2(0,-canvasSize.y/2);
        if (targetPos.x > (canvasSize.x / 2) - halfWindowX)
        {
            targetPos = new Vector2((canvasSize.x / 2) - halfWindowX, targetPos.y);
        }

        if (targetPos.x < -(canvasSize.x / 2) + halfWindowX)
        {
            targetPos = new Vector2(-(canvasSize.x / 2) + halfWindowX, targetPos.y);
        }


        if (targetPos.y > (canvasSize.y / 2) - halfWindowY)
        {
            targetPos = new Vector2(targetPos.x, (canvasSize.y / 2) - halfWindowY);
        }

        if (targetPos.y < -(canvasSize.y / 2) + halfWindowY)
        {
            targetPos = new Vector2(targetPos.x, -(canvasSize.y / 2) + halfWindowY);
        }


        // Moves over 1.5 seconds in local coordinates, sliding the window from its speaker
        // position toward the bottom.
        iTween.MoveTo(gameObject, iTween.Hash("x", targetPos.x, "y", targetPos.y, "time",1.5, "isLocal", true));
    }
}
