/*
 * Forwards one configured parameter to the EventConductor on the animator's object each time the
 * state is entered, sending the bool or the int field as chosen by paramtype.
 */
using UnityEngine;

public class ConductOnly : StateMachineBehaviour {

	[SerializeField]
	string	paramName;

	[SerializeField]
	int		intValue;

	[SerializeField]
	bool	boolValue;

	public enum ParamType
	{
		intType,
		boolType
	}

	[SerializeField]
	ParamType	paramtype;

	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (paramtype == ParamType.boolType)
		{
			animator.GetComponent<EventConductor>().Conduct(paramName, boolValue);

		}
		else
		{
			animator.GetComponent<EventConductor>().Conduct(paramName, intValue);
		}
	}
}
