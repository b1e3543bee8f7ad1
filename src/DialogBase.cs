/*
 * A choice dialog. SetText shows the message and starts an empty action list. Each addButton call
 * reveals the next pre-placed button, with its label and callback. A click runs that button's
 * callback and sets the animator's "isEnd" flag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogBase : MonoBehaviour
{

    [SerializeField] private Text dialogText;
    [SerializeField] private List<GameObject> buttons;
    [SerializeField] private List<Text> buttonsText;
    [SerializeField] private Animator animator;

    private List<System.Action> buttonActions;

    private int buttonCnt = 0;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        this.transform.localRotation = Quaternion.Euler(0,0,0);
    }

    public void OnButtonClick(int buttonNum)
    {
        buttonActions[buttonNum].Invoke();
        animator.SetBool("isEnd", true);
    }

    public void SetText(string text)
    {
        dialogText.text = text;
        // addButton appends to this list, so SetText must run before any button is added.
        buttonActions = new List<System.Action>();
    }

    public void addButton(string buttonText,System.Action buttonAction)
    {
        buttons[buttonCnt].SetActive(true);
        buttonActions.Add(buttonAction);
        buttonsText[buttonCnt].text = buttonText;
        buttonCnt++;
    }
}
