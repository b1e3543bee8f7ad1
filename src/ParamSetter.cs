/*
 * Sets one animator parameter from a text value at a chosen moment: on state entry, on every state
 * update, or on state exit. Each of these routes to SetParam, which parses the text by paramType.
 */
using System.Globalization;
using UnityEngine;

public class ParamSetter : StateMachineBehaviour 
{
	public enum ParamType
	{
		boolType,
		intType,
		floatType
	}
	public enum Timing
	{
		OnEnter,
		OnStay,
		OnExit
	}

	[SerializeField]
	string	paramName;
	//setParam
	[SerializeField]
	ParamType	paramType;

	[SerializeField]
	string param;

	[SerializeField]
	Timing timing;

	[SerializeField]
	float stayDuratyion;

	float stayTimer;
	float exitTimer;

	bool isStay;

	// OnStateEnter is called before OnStateEnter is called on any state inside this state machine
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) 
	{
		if (timing == Timing.OnEnter)
		{
			SetParam(animator);
		}
	}

	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{

		if (timing == Timing.OnStay)
		{
			SetParam(animator);
		}

	}

	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (timing == Timing.OnExit)
		{
			SetParam(animator);
		}
	}

	private void SetParam(Animator targetAnimator)
	{
		if (paramType == ParamType.boolType)
		{
			// Only true, True, TRUE or 1 give true; any other text, empty text included, gives
			// false.
			bool t = (param == "true" || param == "True" || param == "TRUE" || param == "1");
			targetAnimator.SetBool(paramName, t);
		}

		if (paramType == ParamType.intType)
		{
			// int.Parse throws on text that is not an integer, and then no value is set.
			targetAnimator.SetInteger(paramName, int.Parse(param));
		}

		if (paramType == ParamType.floatType)
		{
			// Invariant culture makes the dot the decimal separator, so 1.5 parses the same under
			// any system locale.
			targetAnimator.SetFloat(paramName, float.Parse(param, CultureInfo.InvariantCulture));
		}
	}




}
