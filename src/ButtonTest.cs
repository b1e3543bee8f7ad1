using UnityEngine;
using UnityEngine.UI;
public class ButtonTest : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Logs a fixed message when called, for example from a Button's OnClick.
    /// </summary>
    public void OnClickButton()
    {
        Debug.Log("押されましたァ");
    }
}
