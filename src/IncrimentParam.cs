/*
 * On state entry, adds amount to the named animator integer, so 3 with amount 2 becomes 5.
 */
using UnityEngine;

public class IncrimentParam : StateMachineBehaviour {

	public string paramName;

	public int amount;

	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		int value = animator.GetInteger (paramName);
		animator.SetInteger (paramName, value + amount);
	}

}
