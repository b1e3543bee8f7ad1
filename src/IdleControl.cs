using UnityEngine;

/// <summary>
/// Lip sync: the mouth ("Mouth" on the animator) moves through a line for the time it is spoken, then
/// closes.
/// </summary>
public class IdleControl : MonoBehaviour
{
    string lipsyncText = "";
    float lipsyncTime;
    float lipsyncTimer;

    public void setLipsyncString(string text, float time)
    {
        lipsyncText = text;
        lipsyncTime = time;
        lipsyncTimer = 0;
    }

    void Update()
    {
        if (lipsyncText.Length == 0)
        {
            return;
        }
        Animator animator = GetComponent<Animator>();
        lipsyncTimer += Time.deltaTime;
        if (lipsyncTimer >= lipsyncTime)
        {
            lipsyncText = "";
            animator.SetInteger("Mouth", 0);
            return;
        }
        //文字では口を開け、空白と句読点で閉じる
        char c = lipsyncText[(int)(lipsyncTimer / lipsyncTime * lipsyncText.Length)];
        animator.SetInteger("Mouth", char.IsWhiteSpace(c) || char.IsPunctuation(c) ? 0 : 1);
    }
}
