/*
 * One slot row in the save window. SetID stores the slot number, fetches that slot's metadata from
 * PlayerData and rewrites the row, first hiding every character image and resetting the texts so
 * that nothing from an earlier slot remains. Clicking the row asks the owning window to open its
 * confirm dialog for this ID.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SaveDataWindowContent : MonoBehaviour
{
	public SaveDataWindow parent;
	public Text numberText;
	public Text playTimeText;
	public Text worldText;
	public Text playerNameText;

	public GameObject aoiImage;
	public GameObject aliceImage;
	public GameObject gulliverImage;
	public GameObject kaoriImage;
	public GameObject hokkoImage;

	public GameObject choiceWindow;

	int thisID = 0;

	Dictionary<string, string> metaData;

	int worldID = 0;

	public void SetID(int id)
	{
		thisID = id;
		numberText.text = "No : " + id;

		metaData = PlayerData.Instance.getMeta(id);

		aoiImage.SetActive(false);
		aliceImage.SetActive(false);
		gulliverImage.SetActive(false);
		kaoriImage.SetActive(false);
		hokkoImage.SetActive(false);

		playTimeText.text = "0:00";
		worldText.text = "";
		playerNameText.text = "";

		if (metaData != null)
		{
			// playTime is read as seconds: 3725 gives 1 hour and 2 minutes, shown as 1:02.
			float time_G = float.Parse(metaData["playTime"]);
			float h_G = Mathf.Floor(time_G / 60 / 60);
			float m_G = Mathf.Floor(time_G / 60 % 60);
			playTimeText.text = h_G + ":" + string.Format("{0:00}", (int)m_G);

			worldID = int.Parse(metaData["world"]);
			// The world value is parsed as an int and used as a key into the world master data.
			worldText.text = MasterData.instance.worldMaster[worldID].worldName;

			if (metaData.ContainsKey("PlayerName"))
			{
				playerNameText.text = metaData["PlayerName"];
			}
			else
			{
				playerNameText.text = "";
			}

			if (metaData.ContainsKey("aoi"))
			{
				aoiImage.SetActive(true);
			}

			if (metaData.ContainsKey("alice"))
			{
				aliceImage.SetActive(true);
			}

			if (metaData.ContainsKey("gulliver"))
			{
				gulliverImage.SetActive(true);
			}

			if (metaData.ContainsKey("kaori"))
			{
				kaoriImage.SetActive(true);
			}

			// The mitama key controls hokkoImage.
			if (metaData.ContainsKey("mitama"))
			{
				hokkoImage.SetActive(true);
			}
		}
	}

	public void OnClick()
	{
		parent.ShowDialog(thisID);
		AudioManager.Instance.PlaySE(Common.PAGE_COMMON_SE2, 1.0f);
	}

	public void OnChoiced()
	{
	}
}
