using UnityEngine;

/// <summary>
/// The player: its camera, the anchor its screen canvas follows, its life, its movement values, and the
/// pause menu it opens on Esc while input is not locked.
/// </summary>
public class Player : MonoBehaviour
{
    public Camera mainCamera;
    public Transform playerCanvasPosition;
    public PlayerMovement movement;

    public float HP;
    public bool immortal;
    public bool canRespawn;

    GameObject menu;

    //プレイヤーの画面キャンバス
    public PlayerScreenCanvas canvas
    {
        get { return PlayerScreenCanvas.instance; }
    }

    //PlayerMovementの速さとジャンプの高さ
    public float moveSpeed
    {
        get { return movement.speed; }
        set { movement.speed = value; }
    }

    public float jumpPower
    {
        get { return movement.jumpHeight; }
        set { movement.jumpHeight = value; }
    }

    void Update()
    {
        if (menu == null && !InputManager.instance.GetIsRock() && InputManager.instance.AskInput(InputManager.InputType.Esc))
        {
            menu = canvas.gameObject.AddChild(Resources.Load("Prefabs/Core/Menu") as GameObject);
            menu.GetComponent<Menu>().SetCloseAction(() => AudioManager.Instance.PlaySE(Common.CLOSE_COMMON_SE, 1.0f));
        }
    }

    //カメラをVRリグの原点に戻す
    public void ResetVRPosition()
    {
        mainCamera.transform.localPosition = Vector3.zero;
    }
}
