/*
 * Destroys the animator's whole GameObject as soon as the state is entered.
 */
using UnityEngine;

public class DestroyOnEnd : StateMachineBehaviour {

	public override void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		Object.Destroy (animator.gameObject);
	}

}
