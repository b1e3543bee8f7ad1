/*
 * On state entry, sets the listed player flags, then combines the listed read flags with AND or OR
 * and stores the result as 1 or 0 in an animator integer.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlagControll : StateMachineBehaviour {

	[SerializeField]
	string	paramName;

	//GetFlagから持ってくる
	[SerializeField]
	List<int>	readflagNumbers;

	//SendFlagで送る場所を指定する場所
	[SerializeField]
	List<int> writeFlagNumbers;

	//反転して受け取るかどうか
	[SerializeField]
	bool readInverce;

	//反転して送るかどうか
	[SerializeField]
	bool writeInverce;

	//or計算を行うかどうか。falseの時はand計算を行う。
	[SerializeField]
	bool orOperation;



	// OnStateEnter is called before OnStateEnter is called on any state inside this state machine
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{

		//フラグを満たすかどうかの判定
		for(int i = 0; i < writeFlagNumbers.Count; i ++)
		{
			// Every write flag gets the same value: true unless writeInverce is set.
			PlayerData.Instance.WriteToFlags (writeFlagNumbers[i], !writeInverce);
		}

		// Starts true for AND, and also true for OR when no read flags are listed, so an empty
		// read list always yields 1.
		bool t = !orOperation || readflagNumbers.Count == 0;

		for(int i = 0; i < readflagNumbers.Count; i ++)
		{
			// Inequality with readInverce flips the flag when inversion is on; OR stops at the
			// first true flag, AND at the first false one.
			bool readFlag = PlayerData.Instance.ReadFromFlags(readflagNumbers[i]) != readInverce;

			if (readFlag && orOperation)
			{
				t = true;
				break;
			}

			if (!readFlag && !orOperation)
			{
				t = false;
				break;
			}

		}

		if (t)
		{
			animator.SetInteger (paramName, 1);

		}else
		{
			animator.SetInteger ( paramName,0);
		}

	}
}
