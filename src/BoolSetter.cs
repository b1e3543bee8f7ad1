using UnityEngine;

/// <summary>
/// Sets a bool parameter on the animator to a fixed value when the state is entered.
/// </summary>
public class BoolSetter : StateMachineBehaviour {

	[SerializeField]
	string paramName;

	[SerializeField]
	bool value;




	// OnStateEnter is called before OnStateEnter is called on any state inside this state machine
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) 
	{
		animator.SetBool (paramName, value);
	}
	
}
