/*
 * Animator state behaviour that, on entering its state, asks the animator's CharacterBase to talk
 * with the set talk ID, duration and flags. It does so at once, or after a delay counted down in
 * state updates.
 */
using UnityEngine;

public class Talk : StateMachineBehaviour
{
    [SerializeField] private int talkID;
    [SerializeField] private float duration;
    [SerializeField] private bool isNoDrive;
    [SerializeField] private bool isForceAuto;
    [SerializeField] private float delay;

    private float delayCountTimer = 0;
    private bool isCountDown = false;

    private Animator targetAnimator;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        targetAnimator = animator;
        delayCountTimer = delay;

        if (delayCountTimer > 0)
        {
            isCountDown = true;
            return;
        }
        if (targetAnimator.GetComponent<CharacterBase>())
        {
            // The third argument is the inverse of isNoDrive.
            targetAnimator.GetComponent<CharacterBase>().talk(talkID, duration,!isNoDrive, isForceAuto);
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!isCountDown)
        {
            return;
        }
        if (delayCountTimer > 0)
        {
            delayCountTimer -= Time.deltaTime;
        }

        if (delayCountTimer <= 0)
        {
            targetAnimator.GetComponent<CharacterBase>().talk(talkID, duration, !isNoDrive, isForceAuto);
            // A large value makes the following updates count down from it rather than calling
            // talk again on the next frame.
            delayCountTimer = 99999;
        }
    }
}
