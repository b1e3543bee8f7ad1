using UnityEngine;

/// <summary>
/// Sends each "name(arg)" item of a "$"-separated list as a message to its object.
/// </summary>
public class AnimationEventParser : MonoBehaviour
{
    public void Call(string args)
    {
        foreach (string item in args.Split('$'))
        {
            string[] parts = item.Replace(")", "").Split('(');
            if (parts.Length > 1 && parts[1] != "")
            {
                gameObject.SendMessage(parts[0], parts[1]);
            }
            else
            {
                gameObject.SendMessage(parts[0]);
            }
        }
    }
}
