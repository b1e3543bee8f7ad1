/*
 * Runs a menu overlay that holds an input lock for as long as it exists and shows at most one
 * child window at a time inside contentBase. Start adds the lock. Close runs the caller's
 * callback, removes the lock and destroys the menu, and an Esc press triggers Close. Each Open
 * method first destroys the window already shown, then loads a prefab or builds a dialog under
 * contentBase and records it in ShownObject.
 */
using UnityEngine;

public class Menu : MonoBehaviour {

    public GameObject contentBase;

    private System.Action closeAction;

    /// <summary>
    /// backボタンが連打されないように
    /// </summary>
    float timeCnt;

    /// <summary>
    /// 表示しているウィンドウ
    /// </summary>
    GameObject ShownObject;

    void Start()
    {
        InputManager.instance.AddRock();
    }

    // Update is called once per frame
    void Update()
    {
        timeCnt += Time.deltaTime;
        // Esc only counts once more than 0.2 seconds have built up in timeCnt since the menu
        // started or since the last reset.
        if (InputManager.instance.AskInput(InputManager.InputType.Esc) && timeCnt > 0.2f)
        {
            Close();
            timeCnt = 0;
        }
    }

    public void SetCloseAction(System.Action action)
    {
        closeAction = action;
    }

    /// <summary>
    /// 閉じるボタン
    /// </summary>
    public void Close()
    {
        // SetCloseAction must have been called first, because the callback is invoked without a
        // null check.
        closeAction();
        InputManager.instance.RemoveRock();
        Destroy(gameObject);
    }

    /// <summary>
    /// セーブロードウィンドウを開く
    /// </summary>
    public void OpenSaveLoad()
    {
        if (ShownObject != null)
        {
            Destroy(ShownObject);
            ShownObject = null;
        }
        GameObject windowObj = contentBase.AddChild(Resources.Load("Prefabs/Core/SaveDataWindow") as GameObject);
        windowObj.transform.localPosition = new Vector3(0, 0, 0);
        windowObj.transform.localRotation = Quaternion.Euler(0, 0, 0);
        ShownObject = windowObj;
        // The new window gets a back-reference to this menu through its parent field.
        windowObj.GetComponent<SaveDataWindow>().parent = this;
    }

    /// <summary>
    /// オプションウィンドウを開く
    /// </summary>
    public void OpenOption()
    {
        if (ShownObject != null)
        {
            Destroy(ShownObject);
            ShownObject = null;
        }
        GameObject windowObj = contentBase.AddChild(Resources.Load("Prefabs/Core/OptionWindow") as GameObject);
        windowObj.transform.localPosition = new Vector3(0, 0, 0);
        windowObj.transform.localRotation = Quaternion.Euler(0, 0, 0);
        ShownObject = windowObj;
        windowObj.GetComponent<OptionsWindow>().parent = this;
    }

    /// <summary>
    /// ゲーム終了ダイアログ
    /// </summary>
    public void OpenGameEnd()
    {
        if (ShownObject != null)
        {
            Destroy(ShownObject);
            ShownObject = null;
        }
        
        // Yes quits the application; No has no action, so pressing it only closes the dialog.
        By2Dialog dialog = By2Dialog.Create(contentBase, MasterData.instance.textConstMaster["exitGame"].text, MasterData.instance.textConstMaster["exitGame_text"].text,MasterData.instance.textConstMaster["yes"].text, MasterData.instance.textConstMaster["no"].text,
           delegate ()
           {
               Application.Quit();
           },null);
        ShownObject = dialog.gameObject;
    }
}
