/*
 * Confirmation panel for one save slot, opened by the save window. SetID shows the slot's play
 * time, world and character levels and records the world to enter. Load, save and delete call
 * PlayerData. A yes/no dialog comes first when data is already loaded, when the slot already holds
 * data, and always for deletion. Every path refreshes the slot's row, and back only hides the
 * panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SaveLoadConfirmDialog : MonoBehaviour
{
	public SaveDataWindow parent;
	public Text numberText;
	public Text playTimeText;
	public Text worldText;
	public Text aoiLevel;
	public Text aliceLevel;
	public Text gulliverLevel;
	public Text kaoriLevel;
	public Text hokkoLevel;


	public GameObject aoiImage;
	public GameObject aliceImage;
	public GameObject gulliverImage;
	public GameObject kaoriImage;
	public GameObject hokkoImage;

	public bool fromTitle;

	public GameObject choiceWindow;

	/// <summary>
	/// Slot number passed to PlayerData for Load, Save and Delete.
	/// </summary>
	int thisID = 0;

	Dictionary<string, string> metaData;

	/// <summary>
	/// World entered by SceneChange on load: taken from the slot metadata, or 104201 when the slot
	/// is empty.
	/// </summary>
	int worldID = 0;

		public void SetID(int id)
		{
			thisID = id;

			numberText.text = "No." + id;

			metaData = PlayerData.Instance.getMeta(id);
			// Every image and level label is hidden before the metadata check, so an empty slot
			// shows none left from the previous slot.
			aoiImage.SetActive(false);
			aoiLevel.gameObject.SetActive(false);
			aliceImage.SetActive(false);
			aliceLevel.gameObject.SetActive(false);
			gulliverImage.SetActive(false);
			gulliverLevel.gameObject.SetActive(false);
			kaoriImage.SetActive(false);
			kaoriLevel.gameObject.SetActive(false);
			hokkoImage.SetActive(false);
			hokkoLevel.gameObject.SetActive(false);

			string lebelText = "Lv:";

			playTimeText.text = MasterData.instance.textConstMaster["saveLoad_playTime"].text + "0:00";

		if (metaData != null)
		{
			float time_G = float.Parse(metaData["playTime"]);
			float h_G = Mathf.Floor(time_G / 60 / 60);
			float m_G = Mathf.Floor(time_G / 60 % 60);
			// Same seconds-to-h:mm conversion as the slot row, prefixed with the localized
			// play-time label.
			playTimeText.text = MasterData.instance.textConstMaster["saveLoad_playTime"].text + h_G + ":" + string.Format("{0:00}", (int)m_G);

				worldID = int.Parse(metaData["world"]);
				worldText.text = MasterData.instance.worldMaster[worldID].worldName;

				if (metaData.ContainsKey("aoi"))
				{
					aoiImage.SetActive(true);
					aoiLevel.gameObject.SetActive(true);
					aoiLevel.text = lebelText + metaData["aoi"];
				}

				if (metaData.ContainsKey("alice"))
				{
					aliceImage.SetActive(true);
					aliceLevel.gameObject.SetActive(true);
					aliceLevel.text = lebelText + metaData["alice"];
				}

				if (metaData.ContainsKey("gulliver"))
				{
					gulliverImage.SetActive(true);
					gulliverLevel.gameObject.SetActive(true);
					gulliverLevel.text = lebelText + metaData["gulliver"];
				}

				if (metaData.ContainsKey("kaori"))
				{
					kaoriImage.SetActive(true);
					kaoriLevel.gameObject.SetActive(true);
					kaoriLevel.text = lebelText + metaData["kaori"];
				}

				if (metaData.ContainsKey("mitama"))
				{
					hokkoImage.SetActive(true);
					hokkoLevel.gameObject.SetActive(true);
					hokkoLevel.text = lebelText + metaData["mitama"];
				}
			}
			else
			{
				//記録がない場合は初めから
				worldID = 104201;
				worldText.text = "";
			}
		}
	

	public void OnClickLoad()
	{
		AudioManager.Instance.PlaySE(Common.BUTTON_COMMON_SE, 1.0f);
		if (PlayerData.Instance.IsLoaded)
		{
			// When PlayerData reports data already loaded, loading waits for yes in a two-button
			// dialog whose other callback is null.
			By2Dialog.Create(parent.gameObject, MasterData.instance.textConstMaster["confirm"].text, MasterData.instance.textConstMaster["saveLoad_load"].text, MasterData.instance.textConstMaster["yes"].text, MasterData.instance.textConstMaster["no"].text,
			() =>
			{
				PlayerData.Instance.Load(thisID);
				SceneRoot.Instance.SceneChange(worldID, true);
				parent.ReloadContent(thisID);
				// After the scene change, the menu that owns the window is closed as well.
				parent.parent.Close();
			},
			null);
		}
		else
		{
			// With nothing loaded yet, the slot loads at once and the menu is not closed.
			PlayerData.Instance.Load(thisID);
			SceneRoot.Instance.SceneChange(worldID, true);
			parent.ReloadContent(thisID);

		}
	}

	public void OnClickSave()
	{
		AudioManager.Instance.PlaySE(Common.BUTTON_COMMON_SE, 1.0f);
		if (PlayerData.Instance.AllSaveData.ContainsKey(thisID.ToString()))
		{
			// Overwriting a used slot needs confirmation. The OK dialog is created before Save
			// runs, and its button refreshes the row and hides this panel without the close sound.
			By2Dialog.Create(parent.gameObject, MasterData.instance.textConstMaster["confirm"].text, MasterData.instance.textConstMaster["saveLoad_save"].text, MasterData.instance.textConstMaster["yes"].text, MasterData.instance.textConstMaster["no"].text,
			() =>
			{
				AudioManager.Instance.PlaySE(Common.PICON_COMMON_SE, 1.0f);
				OKDialog.Create(parent.gameObject, "", "No."+ thisID + MasterData.instance.textConstMaster["saveLoad_saved"].text, "OK", 
				() =>
				{
					parent.ReloadContent(thisID);
					OnClickBack2();
				});
				PlayerData.Instance.Save(thisID);
			},
			null);
		}
		else
		{
			// An empty slot is saved at once; the row is then refreshed and the panel hidden with
			// the close sound.
			PlayerData.Instance.Save(thisID);
			parent.ReloadContent(thisID);
			OnClickBack();
		}
	}

	public void OnClickDelete()
	{
		AudioManager.Instance.PlaySE(Common.BUTTON_COMMON_SE, 1.0f);
		By2Dialog.Create(parent.gameObject, MasterData.instance.textConstMaster["saveLoad_warning"].text, MasterData.instance.textConstMaster["saveLoad_warning2"].text, MasterData.instance.textConstMaster["yes"].text, MasterData.instance.textConstMaster["no"].text,
			() =>
			{
				PlayerData.Instance.Delete(thisID);
				parent.ReloadContent(thisID);
				AudioManager.Instance.PlaySE("fire01", 1.0f);
				OnClickBack();
			},
			null, true);

		// This refresh runs at once, before the delete dialog is answered; the one in the yes
		// callback shows the slot after deletion.
		parent.ReloadContent(thisID);
	}

	public void OnClickBack()
	{
		AudioManager.Instance.PlaySE(Common.CLOSE_COMMON_SE, 1.0f);
		parent.HideDialog();
	}

	public void OnClickBack2()
	{
		parent.HideDialog();
	}
}
