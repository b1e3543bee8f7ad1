using UnityEngine;

/// <summary>
/// Moves a mob by the motion it is given.
/// </summary>
public class MyCharacterController : MonoBehaviour
{
    public void Move(Vector3 motion)
    {
        transform.position += motion;
    }
}
