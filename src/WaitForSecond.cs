/*
 * Animator state behaviour that sets one animator parameter after a delay. When isOnlyThisState is
 * false, it packs the parameter name, text value, type and delay into a CharacterBase.ExcuteLater
 * and hands it to the character. Otherwise it counts the delay down itself during this state's
 * updates.
 */
using System.Globalization;
using UnityEngine;

public class WaitForSecond : StateMachineBehaviour
{
    /// <summary>
    /// Member order matters: the cast below sends boolType as 0, intType as 1 and floatType as 2.
    /// </summary>
    public enum ParamType
    {
        boolType,
        intType,
        floatType
    }


    [SerializeField] private string paramName;
    [SerializeField] private ParamType paramType;
    [SerializeField] private string param;
    [SerializeField] private float duration;
    [SerializeField] private bool isOnlyThisState;

    private float delayCountTimer;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {

        if (!isOnlyThisState)
        {
            CharacterBase.ExcuteLater excuteLater = new CharacterBase.ExcuteLater();
            excuteLater.paramName = paramName;
            excuteLater.param = param;
            excuteLater.paramType = (int)paramType;
            excuteLater.duration = duration;
            excuteLater.isActive = true;
            animator.GetComponent<CharacterBase>().WaitForSecond(excuteLater);
            return;
        }


        delayCountTimer = duration;
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!isOnlyThisState)
        {
            return;
        }
        if (delayCountTimer > 0)
        {
            delayCountTimer -= Time.deltaTime;
        }

        if (delayCountTimer <= 0)
        {
            // A large value stops the next updates from setting the parameter again, since they
            // count down from it.
            delayCountTimer = 99999;
            if (paramType == ParamType.boolType)
            {
                bool b;
                // Only "true", "True", "TRUE" and "1" give true; any other text, "yes" included,
                // gives false.
                b = (param == "true" || param == "True" || param == "TRUE" || param == "1");
                animator.SetBool(paramName, b);
            }

            if (paramType == ParamType.intType)
            {
                // int.Parse and float.Parse throw FormatException on text that does not parse;
                // float.Parse reads a dot as the decimal separator whatever the culture.
                animator.SetInteger(paramName, int.Parse(param));
            }

            if (paramType == ParamType.floatType)
            {
                animator.SetFloat(paramName, float.Parse(param, CultureInfo.InvariantCulture));
            }
        }

    }
}
