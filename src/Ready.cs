using UnityEngine;

/// <summary>
/// "IsReady" is false while in this state and true once it is left.
/// </summary>
public class Ready : StateMachineBehaviour {

	// OnStateEnter is called before OnStateEnter is called on any state inside this state machine
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) 
	{
		animator.SetBool ("IsReady", false);
	}

	// OnStateExit is called before OnStateExit is called on any state inside this state machine
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) 
	{
		animator.SetBool ("IsReady", true);
	}

}
