/*
 * Keeps a UI canvas sized to the screen's aspect and, while following, placed and scaled at the
 * player's canvas anchor. The static instance set in Start lets other scripts reach this canvas.
 */
using UnityEngine;
using UnityEngine.UI;
public class PlayerScreenCanvas : MonoBehaviour
{
    public static PlayerScreenCanvas instance;

    //positionにオブジェをセット
    public Transform followTarget;


    //positionの更新処理を行うかどうか
    public bool isFollow;

    public SceneBase scene;

    private Vector3 startScale;

    // Start is called before the first frame update
    void Start()
    {
        instance = this;
        startScale = this.transform.localScale;
    }

    // Update is called once per frame
    void LateUpdate()
    {
        float aspect = (float)Screen.width / Screen.height;
        // Height stays 550 and width follows the aspect, so 1920×1080 gives about 977.8 × 550.
        gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(550 * aspect, 550);
        
       

        // With no target yet, Forrow runs anyway so it can pick up the player's anchor once the
        // scene has one.
        if (followTarget == null)
        {
            Forrow();
        }

        if (isFollow)
        {

            Forrow();
        }
    }

    public void Forrow()
    {

        if (InputManager.isVR && InputManager.instance.GetIsRock())
        {
            return;
        }
        if (followTarget == null)
        {
            if(scene==null)
                return;
            if (scene.player == null)
                return;

            followTarget = scene.player.playerCanvasPosition;

        }

        // The 0.01 offset along world z puts the canvas just beyond the anchor point.
        this.transform.position = followTarget.position + new Vector3(0,0,0.01f);

        this.transform.rotation = followTarget.rotation;

        this.transform.localScale = startScale * scene.player.transform.lossyScale.x;


    }


    public void Test()
    {
        Debug.Log(Screen.width);
        Debug.Log(Screen.height);
        float aspect = (float)Screen.width / Screen.height;
        gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(500 * aspect, 500);

    }

}
