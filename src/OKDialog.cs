/*
 * One-button message dialog. Create loads the dialog prefab from Resources, parents it under the
 * given object with ReverieUtil.AddChild, and fills its texts and callback through SetUpDialog.
 * Clicking the button runs the stored callback, if there is one, and then Close plays the close
 * sound and destroys the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class OKDialog : MonoBehaviour
{
	public Text titleText;
	public Text mainText;
	public Text positiveButtonText;
	public ChoicesController choice;

	/// <summary>
	/// Callback kept from SetUpDialog until OnClickPositive; when it is null, the button only
	/// closes the dialog.
	/// </summary>
	Action positiveButtonAction = null;

	//OKコールバックダイアログ作成  タイトル・本文・positiveButtonテキスト、OK時オブジェクト、OK時メッセージ
	public static OKDialog Create(GameObject parent, string title, string text, string positiveText, Action positiveAction)
	{
		//ダイアログPrefab
		GameObject prefab = Resources.Load("Prefabs/Core/OKDialog") as GameObject;

		//子オブジェクトとして作成
		GameObject goDialog = ReverieUtil.AddChild(parent, prefab);
		OKDialog dialog = goDialog.GetComponent<OKDialog>();
		dialog.SetUpDialog(title, text, positiveText, positiveAction);

		return dialog;
    }

	//OKコールバックダイアログ作成  警戒ダイアログか・タイトル・本文・positiveButtonテキスト、OK時オブジェクト、OK時メッセージ
	public static OKDialog Create(GameObject parent, string title, string text, string positiveText, Action positiveAction, bool isCautionDialog)
	{
		//ダイアログPrefab
		GameObject prefab = Resources.Load("Prefabs/Core/OKDialog") as GameObject;

		//子オブジェクトとして作成
		GameObject goDialog = ReverieUtil.AddChild(parent, prefab);
		OKDialog dialog = goDialog.GetComponent<OKDialog>();
		dialog.SetUpDialog(title, text, positiveText, positiveAction, isCautionDialog);

		return dialog;
	}

	//ダイアログセットアップ
	public void SetUpDialog(string title, string text, string positiveText, Action positiveAction)
	{
		titleText.text = title;
		mainText.text = text;
		positiveButtonText.text = positiveText;
		positiveButtonAction = positiveAction;
	}

	//ダイアログセットアップ
	public void SetUpDialog(string title, string text, string positiveText, Action positiveAction, bool isCautionDialog)
	{
		titleText.text = title;
		mainText.text = text;
		positiveButtonText.text = positiveText;
		positiveButtonAction = positiveAction;
	}

	//ポジティブボタンクリック時
	public void OnClickPositive()
	{
		// The callback runs before Close, so any dialog it opens is created before this one plays
		// its close sound and is destroyed.
		if (positiveButtonAction != null)
		{
			//コールバック確認クリック
			positiveButtonAction();
		}

		Close();
	}

	//閉じる
	public void Close()
	{
		AudioManager.Instance.PlaySE(Common.CLOSE_COMMON_SE, 1.0f);
		// Destroys the whole dialog object, not just this component.
		Destroy (gameObject);
	}

}
