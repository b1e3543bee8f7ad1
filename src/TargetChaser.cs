using UnityEngine;

/// <summary>
/// Follows its target's position every frame; with no target it stays where it was put.
/// </summary>
public class TargetChaser : MonoBehaviour
{
    public Transform target;

    void Update()
    {
        if (target != null)
        {
            transform.position = target.position;
        }
    }
}
