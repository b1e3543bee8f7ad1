/*
 * Clears the animator's GoNext bool whenever the state is entered.
 */
using UnityEngine;

public class GoNextEnd : StateMachineBehaviour {

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		animator.SetBool("GoNext", false);
	}
}
