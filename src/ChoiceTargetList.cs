using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChoiceTargetList : MonoBehaviour
{
    public List<Button> buttons;
    public GameObject Target;
    public string MethodName;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    public void OnChoice()
    {
        // With Target null, nothing is sent; otherwise MethodName is called through SendMessage.
        if (Target != null)
        {
            Target.SendMessage(MethodName);
        }
    }
}
