using UnityEngine;

public class SendMessage : StateMachineBehaviour {

	[SerializeField]
	string Message;

	// OnStateEnter is called before OnStateEnter is called on any state inside this state machine
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) 
	{
		// Calls a method with this name on the animator's object.
		animator.gameObject.SendMessage(Message);
	}
}
