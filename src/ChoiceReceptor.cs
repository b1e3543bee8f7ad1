using UnityEngine;

public class ChoiceReceptor : MonoBehaviour
{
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
        // Calls MethodName on every script on Target; no receiver logs an error.
        Target.SendMessage(MethodName);
    }
}
