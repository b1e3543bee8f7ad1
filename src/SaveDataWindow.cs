/*
 * Paged save-slot browser. Start builds 98 slot rows from a prefab, each told its slot ID and its
 * owner, and shows them four to a page. Clicking a row opens the shared confirm dialog behind a
 * gray mask. The window holds an input lock from Start until it is destroyed, and Back runs an
 * optional close callback before destroying the window.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class SaveDataWindow : MonoBehaviour
{
	public GameObject contentPanel;
	public GameObject grayMask;
	public SaveLoadConfirmDialog dialog;
	public ChoicesController choice;
	bool fromTitle;

	public List<GameObject> contnts;

	const float contentSize = 80.0f;

	Action CloseAction = null;

	public int nowPage;

	public Menu parent;


	// Use this for initialization
	void Start()
	{
		nowPage = 1;
		CreateContents();
		InputManager.instance.AddRock();
	}

	public void SetUpFromTitle()
	{
		fromTitle = true;
		dialog.fromTitle = true;
	}

	// Update is called once per frame
	void Update()
	{

	}

	public void SetCloseAction(Action action)
	{
		CloseAction = action;
	}

	public void CreateContents()
	{
		contnts = new List<GameObject>();
		int counter = 1;

		for (int i = 1; i < 99; i++)
		{
			GameObject content = ReverieUtil.AddChild(contentPanel, (Resources.Load("Prefabs/Core/SaveDataWindowContent") as GameObject));
			contnts.Add(content);
			content.GetComponent<SaveDataWindowContent>().parent = this;
			content.GetComponent<SaveDataWindowContent>().SetID(counter);
			counter++;
		}

		for (int i = 0; i < contnts.Count; i++)
		{
			// Rows on a page stack downward from 2 × contentSize, so the four y positions are 160,
			// 80, 0 and -80.
			contnts[i].transform.localPosition = new Vector3(0, (2 - i % 4) * contentSize, contnts[i].transform.localPosition.z);
			contnts[i].gameObject.SetActive(false);
		}

		SetPage(1);

	}

	public void SetPage(int page)
	{
		page--;
		//非表示
		for (int i = 0; i < contnts.Count; i++)
		{
			contnts[i].gameObject.SetActive(false);
		}
		//表示
		for (int i = 0; i < 4; i++)
		{
			// This check guards the last page: with 98 rows, page 25 shows only two, at indexes 96
			// and 97.
			if (i < contnts.Count - (page * 4))
				contnts[page * 4 + i].gameObject.SetActive(true);

		}
	}

	public void OnClickNext()
	{
		nowPage++;

		// Ceil(98 / 4) is 25, so moving forward from page 25 wraps to page 1.
		if (nowPage > Mathf.Ceil(contnts.Count / 4f))
		{
			nowPage = 1;
		}

		SetPage(nowPage);
	}

	public void OnClickPreb()
	{
		nowPage--;

		if (nowPage <= 0)
		{
			// Moving back from page 1 goes to 1 + 98 / 4 in integer division, which is page 25.
			nowPage = 1 + (contnts.Count / 4);
		}

		SetPage(nowPage);
	}



	public void scrollToTarget(Vector3 position)
	{
	}

	public void ShowDialog(int id)
	{
		grayMask.SetActive(true);
		dialog.SetID(id);
	}

	public void HideDialog()
	{
		grayMask.SetActive(false);
	}

	public void OnClickBack()
	{
		AudioManager.Instance.PlaySE(Common.CLOSE_COMMON_SE, 1.0f);
		if (CloseAction != null)
		{
			CloseAction();
		}
		Destroy(gameObject);
	}

	public void ReloadContent(int id)
	{
		// Slot IDs start at 1 and list indexes start at 0; an ID of 0 is also looked up at index
		// 0.
		int i = id > 0 ? id - 1 : id;
		contnts[i].GetComponent<SaveDataWindowContent>().SetID(id);
	}

	public IEnumerator showChoice()
	{
		yield return new WaitForSeconds(0.5f);
		if (CursolConductor.Instance.currentController != null)
		{
			choice.preSelf = CursolConductor.Instance.currentController;
		}
	}

	private void OnDestroy()
	{
		InputManager.instance.RemoveRock();
	}

}
