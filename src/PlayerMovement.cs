/*
 * Moves a CharacterController each frame: the input axes give motion along the object's own right
 * and forward axes, while a vertical velocity gathers gravity and jumps, and grounding comes from
 * a sphere check at groundCheck.
 */
using UnityEngine;

public class PlayerMovement : MonoBehaviour
{
    public CharacterController controller;
    public float speed = 12f;

    public float gravity = -10f;
    public float jumpHeight = 2f;

    public Transform groundCheck;
    public float groundDistance = 0.4f;
    public LayerMask groundMask;
    Vector3 velocity;
    bool isGrounded;

    void Update()
    {
        float x = Input.GetAxis("Horizontal");
        float z = Input.GetAxis("Vertical");

        bool jump = Input.GetButtonDown("Jump");

        isGrounded = Physics.CheckSphere(groundCheck.position, groundDistance, groundMask);

        if (isGrounded&&velocity.y<0) {
            // A small downward speed keeps the controller pressed to the ground instead of letting
            // velocity.y keep growing.
            velocity.y = -2f;
        }

        Vector3 move = transform.right * x + transform.forward * z;

        controller.Move(move*speed * Time.deltaTime);

        if(jump&& isGrounded) {
            // From v² = 2gh: with jumpHeight 2 and gravity -10 this gives √40 ≈ 6.32.
            velocity.y = Mathf.Sqrt(jumpHeight * -2 * gravity);
        }


        velocity.y += gravity * Time.deltaTime;

        controller.Move(velocity * Time.deltaTime);
    }
}
