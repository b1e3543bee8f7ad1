/*
 * On state entry, writes to an animator integer a paramList entry picked with a chance
 * proportional to its weight.
 */
using UnityEngine;
using System.Collections.Generic;

public class RandomParam : StateMachineBehaviour {

	[SerializeField]
	string	paramName;

	[SerializeField]
	List<int> paramList;

	[SerializeField]
	List<int> weights;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		int sum = 0;
		for(int i = 0; i < weights.Count; i ++)
		{
			sum += weights[i];
		}

		int rnd = UnityEngine.Random.Range(0, sum);

		int sum2 = 0;
		for(int i = 0; i < weights.Count; i ++)
		{
			sum2 += weights[i];
			// With weights 1 and 3, rnd 0 picks index 0 and rnd 1 to 3 picks index 1.
			if(rnd < sum2)
			{
				animator.SetInteger(paramName, paramList[i]);
				break;
			}
		}
	}
}
