using UnityEngine;

/// <summary>
/// Runs updateAction every frame until its object is destroyed.
/// </summary>
public class AnimationParamAsynchronousProcess : MonoBehaviour
{
    public System.Action updateAction;

    void Update()
    {
        if (updateAction != null)
        {
            updateAction();
        }
    }
}
