/*
 * Each frame, turns and moves target to counter gazeTarget. The horizontal heading of gazeTarget
 * becomes a yaw offset added to target's starting yaw. gazeTarget's horizontal displacement since
 * Start is subtracted from target's starting position. Start records both references' starting
 * values, so both must be assigned before it runs.
 */
using UnityEngine;

public class RotationCanceller : MonoBehaviour
{
    [SerializeField()]
    public Transform target;
    [SerializeField()]
    public Transform gazeTarget;
    [SerializeField()]
    float positionRate;

    Vector3 targetStartPosition;
    Quaternion targetStartRotation;
    Vector3 gazeStartPosition;
    // Use this for initialization
    void Start()
    {
        targetStartPosition = target.position;
        targetStartRotation = target.rotation;
        gazeStartPosition = gazeTarget.position;
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 forward = gazeTarget.forward;
        Vector2 g = new Vector2(gazeTarget.forward.x, gazeTarget.forward.z);
        // Atan2(z, x) in degrees, minus 90, is 0 for a forward of (0, 0, 1) and -90 for (1, 0, 0).
        var radAngle = Mathf.Atan2(g.y, g.x);

        Debug.DrawRay(transform.position + new Vector3(0, 1, 0),new Vector3(g.x, 0, g.y) * 1, Color.red);
        Debug.DrawRay(transform.position + new Vector3 (0,1,0), Vector3.forward * 1, Color.blue);
        
        Debug.Log(radAngle * 180 / Mathf.PI - 90);
        // The offset is added to target's yaw at Start.
        target.rotation = Quaternion.Euler(target.rotation.eulerAngles.x, targetStartRotation.eulerAngles.y + (radAngle * 180 / Mathf.PI - 90), target.rotation.eulerAngles.z);
        
        
        Vector3 movement = gazeTarget.position - gazeStartPosition;

        Debug.Log(movement);
        // Height is left unchanged. For example, if gazeTarget has moved 2 along x, target ends up
        // at its start x minus 2.
        target.transform.position = new Vector3(targetStartPosition.x - movement.x, target.transform.position.y, targetStartPosition.z - movement.z);

    }
}
