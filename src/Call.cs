using UnityEngine;

/// <summary>
/// Calls a named action with args at state enter or exit, either through AnimationEventParser or
/// CharacterBase, chosen by callAnimationEvent.
/// </summary>
public class Call : StateMachineBehaviour {

	public enum Timing
	{
		OnEnter,
		/// <summary>
		/// No callback here checks OnStay, so choosing it never makes a call.
		/// </summary>
		OnStay,
		OnExit
	}

	[SerializeField]
	string args;

	//結果を格納する変数
	[SerializeField]
	string paramName;

	[SerializeField]
	Timing timing;

	[SerializeField]
	bool callAnimationEvent;

	// OnStateEnter is called before OnStateEnter is called on any state inside this state machine
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) 
	{
		if (timing == Timing.OnEnter)
		{
			if (callAnimationEvent)
			{
				// The animator's object must carry the matching component, or this throws.
				animator.GetComponent<AnimationEventParser>().Call(args);
			}
			else
			{
				animator.GetComponent<CharacterBase>().Call_C(args,paramName);
			}
		}
	}

	// OnStateExit is called before OnStateExit is called on any state inside this state machine
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) 
	{
		if (timing == Timing.OnExit)
		{
			if (callAnimationEvent)
			{
				animator.GetComponent<AnimationEventParser>().Call(args);
			}
			else
			{
				animator.GetComponent<CharacterBase>().Call_C(args, paramName);
			}
		}
	}
}
