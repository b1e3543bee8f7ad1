using UnityEngine;

public class DialogCanvas : MonoBehaviour
{

    /// <summary>
    /// Assigned in Start. Null before then.
    /// </summary>
    public static DialogCanvas instance;
    public GameObject canvas;

    void Start()
    {
        instance = this;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
