/*
 * On state entry, sets an animator integer, and when isConduct is on, also sends the same name and
 * value to the object's EventConductor.
 */
using UnityEngine;

public class StateSetter : StateMachineBehaviour {


	[SerializeField]
	string paramName;

	[SerializeField]
	int		intValue;

	[SerializeField]
	bool	isConduct;

	//------------------------
	//ステートに入った時
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		animator.SetInteger (paramName, intValue);

		if (isConduct) {
			animator.GetComponent<EventConductor>().Conduct(paramName, intValue);
		}
	}


}
