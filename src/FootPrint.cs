using UnityEngine;

/// <summary>
/// A footprint: it lies under the foot that left it, at the height of the character's feet.
/// </summary>
public class FootPrint : MonoBehaviour
{
    public Transform targetTransform;
    public Transform charaPosition;

    void Start()
    {
        transform.position = new Vector3(targetTransform.position.x, charaPosition.position.y, targetTransform.position.z);
    }
}
