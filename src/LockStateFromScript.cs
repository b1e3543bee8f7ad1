/*
 * On state entry, copies isLock into the lockState field of the object's CharacterBase.
 */
using UnityEngine;

public class LockStateFromScript : StateMachineBehaviour {

	public bool isLock = false;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
		animator.GetComponent<CharacterBase>().lockState = isLock;
	
	}
}
