/*
 * A text-entry dialog. SetText shows a prompt and SetTextInputCompleatAction stores a callback.
 * Sumbit passes the typed text to that callback and sets the animator's "isEnd" flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputDialog : MonoBehaviour
{
    public delegate  void textInputCompleatDelegate(string str);

    [SerializeField] private Text dialogText;
    [SerializeField] private Text inputText;
    [SerializeField] private Animator animator;

    private textInputCompleatDelegate textInputCompleatAction;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        this.transform.localRotation = Quaternion.Euler(0, 0, 0);
    }

    public void SetText(string text)
    {
        dialogText.text = text;
    }

    public void SetTextInputCompleatAction(textInputCompleatDelegate d)
    {
        textInputCompleatAction = d;
    }

    public void OnSumbit()
    {
    }

    public void Sumbit()
    {
        // Empty input is ignored and the dialog stays open; non-empty text needs the callback to
        // have been set beforehand.
        if (inputText.text.Length <= 0)
        {
            return;
        }
        textInputCompleatAction(inputText.text);
        animator.SetBool("isEnd", true);
    }
}
