using UnityEngine;
using UnityEngine.UI;
public class RayCastHitTester : MonoBehaviour
{

    public Image img;


    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Red set by test() lasts only until the next Update resets it to white.
        img.color = Color.white;
    }


    public void test()
    {
        img.color = Color.red;
    }
}
