/*
 * On state entry, writes an int or a bool parameter, chosen by paramtype, to the Animator on the
 * parent Transform.
 */
using UnityEngine;

public class SetParentState : StateMachineBehaviour {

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

	//------------------------
	//ステートに入った時
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		Animator parentAnim = animator.transform.parent.GetComponent<Animator>();

		// Does nothing when the parent has no Animator.
		if(parentAnim == null)
			return;

		if(paramtype == ParamType.boolType)
		{
			parentAnim.SetBool(paramName, boolValue);
		}else
		{
			parentAnim.SetInteger(paramName, intValue);
		}
	}
}
