using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Yes Noダイアログ
/// </summary>
public class By2Dialog : MonoBehaviour
{
    public Text titleText;
    public Text mainText;
    public Text positiveButtonText;
    public Text negativeButtonText;
    
    System.Action positiveButtonAction;
    System.Action negativeButtonAction;

    /// <summary>
    /// 生成
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="title"></param>
    /// <param name="text"></param>
    /// <param name="positiveText"></param>
    /// <param name="negativeText"></param>
    /// <param name="positiveAction"></param>
    /// <param name="negativeAction"></param>
    /// <returns></returns>
    public static By2Dialog Create(GameObject parent, string title, string text, string positiveText, string negativeText, System.Action positiveAction, System.Action negativeAction)
    {
        // Loads the prefab, adds it under parent and fills it in. Either action may be null.
        By2Dialog dialog = parent.AddChild(Resources.Load("Prefabs/Core/By2Dialog") as GameObject).GetComponent<By2Dialog>();
        dialog.SetUpDialog(title, text, positiveText, negativeText, positiveAction, negativeAction);
        return dialog;
    }

    /// <summary>
    /// 生成(キャンセルでも決定)
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="title"></param>
    /// <param name="text"></param>
    /// <param name="positiveText"></param>
    /// <param name="negativeText"></param>
    /// <param name="positiveAction"></param>
    /// <param name="negativeAction"></param>
    /// <param name="isCautionDialog"></param>
    /// <returns></returns>
    public static By2Dialog Create(GameObject parent, string title, string text, string positiveText, string negativeText, System.Action positiveAction, System.Action negativeAction,bool isCautionDialog)
    {
        // Same as the overload above, but also passes isCautionDialog through.
        By2Dialog dialog = parent.AddChild(Resources.Load("Prefabs/Core/By2Dialog") as GameObject).GetComponent<By2Dialog>();
        dialog.SetUpDialog(title, text, positiveText, negativeText, positiveAction, negativeAction, isCautionDialog);
        return dialog;
    }

    /// <summary>
    /// Dialog設定
    /// </summary>
    /// <param name="title"></param>
    /// <param name="text"></param>
    /// <param name="positiveText"></param>
    /// <param name="negativeText"></param>
    /// <param name="positiveAction"></param>
    /// <param name="negativeAction"></param>
    public void SetUpDialog(string title, string text, string positiveText, string negativeText, System.Action positiveAction, System.Action negativeAction)
    {
        titleText.text = title;
        mainText.text = text;
        positiveButtonText.text = positiveText;
        negativeButtonText.text = negativeText;
        positiveButtonAction = positiveAction;
        negativeButtonAction = negativeAction;
        if (CursolConductor.Instance.currentController != null)
        {
        }
        return;
    }

    /// <summary>
    /// Dialog設定(キャンセルでも決定)
    /// </summary>
    /// <param name="title"></param>
    /// <param name="text"></param>
    /// <param name="positiveText"></param>
    /// <param name="negativeText"></param>
    /// <param name="positiveAction"></param>
    /// <param name="negativeAction"></param>
    public void SetUpDialog(string title, string text, string positiveText, string negativeText, System.Action positiveAction, System.Action negativeAction, bool isCautionDialog)
    {
        titleText.text = title;
        mainText.text = text;
        positiveButtonText.text = positiveText;
        negativeButtonText.text = negativeText;
        positiveButtonAction = positiveAction;
        negativeButtonAction = negativeAction;
        if (CursolConductor.Instance.currentController != null)
        {
        }

        return;
    }

    /// <summary>
    /// ボタンプッシュ
    /// </summary>
    public void OnClickPositive()
    {
        // Only the button sound plays here, since closing afterwards is silent.
        AudioManager.Instance.PlaySE(Common.BUTTON_COMMON_SE, 1);
        if (positiveButtonAction != null)
        {
            // The action runs before the dialog is destroyed, so it can still read the dialog.
            positiveButtonAction();
        }
        CloseNoSound();
    }

    /// <summary>
    /// キャンセルボタンプッシュ
    /// </summary>
    public void OnClickNegative()
    {
        if (negativeButtonAction != null)
        {
            // A null action means the button only closes the dialog.
            negativeButtonAction();
        }
        // Closing here plays the close sound, unlike the positive path.
        Close();
    }

    /// <summary>
    /// 閉じる
    /// </summary>
    public void Close()
    {
        AudioManager.Instance.PlaySE(Common.CLOSE_COMMON_SE, 1);
        // Destroy takes effect at the end of the frame, so code after this call still runs.
        Destroy(gameObject);
    }

    /// <summary>
    /// 音無し閉じる
    /// </summary>
    public void CloseNoSound()
    {
        Destroy(gameObject);
    }
}
