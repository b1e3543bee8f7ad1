using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The game's input: the keys and clicks it asks for, and a lock that windows hold while they take the
/// input (a count: each AddRock is matched by a RemoveRock). A new scene starts unlocked.
/// </summary>
public class InputManager : MonoBehaviour
{
    public static InputManager instance;

    //VR機器を使っているか、初期化が済んだか (no headset here)
    public static bool isVR = false;
    public static bool isInit = false;

    public enum InputType
    {
        Esc,
        Click,
        ClickUP
    }

    int rockCount;

    void Awake()
    {
        instance = this;
        SceneManager.sceneLoaded += (scene, mode) => rockCount = 0;
    }

    public void AddRock()
    {
        rockCount++;
    }

    public void RemoveRock()
    {
        rockCount--;
    }

    public bool GetIsRock()
    {
        return rockCount > 0;
    }

    public bool AskInput(InputType type)
    {
        switch (type)
        {
            case InputType.Esc:
                return Input.GetKeyDown(KeyCode.Escape);
            case InputType.Click:
                return Input.GetMouseButtonDown(0);
            default:
                return Input.GetMouseButtonUp(0);
        }
    }
}
