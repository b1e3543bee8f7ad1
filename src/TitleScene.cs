/*
 * Title screen root. Start spawns the player under the spawn point, using the VR prefab whenever
 * VR input is active, and takes an input lock. LateUpdate resets the VR view and makes the canvas
 * follow until about 0.1 s of frame time has passed. GoStageSelect takes one of three paths: no
 * save data at all, an empty save store, or existing saves, which open the save window in title
 * mode.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class TitleScene : SceneBase {

	public GameObject panel;
	public TitleScene instance;

	bool isStart;
	public PlayerScreenCanvas canvas;

	public ChoicesController rootChoice;
	[SerializeField]
	GameObject	playerPrefab = null;
	[SerializeField]
	GameObject playerPrefabForVR = null;
	public Transform PlayerSpawnPoint = null;

	float vrSetUpTimer = 0;

	int firstWorldNum = 104201;

	// Use this for initialization
	void Start () 
	{
		instance = this;
		Init();
	}

	protected void Init()
	{
		// Draws and discards 100 random numbers, which moves Unity's random state forward before
		// anything else uses it.
		for(int n = 0; n < 100; n++)
			UnityEngine.Random.Range(0, 100);
	
		if ( PlayerSpawnPoint != null && player == null ) 
		{
			GameObject playerPrefabToAdd = playerPrefab; 
			if(InputManager.isVR)
			{
				playerPrefabToAdd = playerPrefabForVR;
			}
			GameObject go = ReverieUtil.AddChild ( PlayerSpawnPoint.gameObject, playerPrefabToAdd );
			player = go.GetComponent<Player> ();

		} 

		InputManager.instance.AddRock();
	}

	private void LateUpdate()
	{
		//ロード後にVR視点を強制的に設置
		if (InputManager.isVR)
		{
			if (vrSetUpTimer < 0.1f)
			{
				player.ResetVRPosition();
				canvas.Forrow();
				vrSetUpTimer += Time.deltaTime;
			}
		}
		
	}

	public void GoStageSelect()
	{
		//ステージセレクト画面へ。なければ一番初めの処理をする
		if (PlayerData.Instance.AllSaveData == null)
	    {
			OKDialog.Create(DialogCanvas.instance.canvas, "", "セーブデータがありません。新しいデータを作成します", "OK",
			() =>
			{
				PlayerData.Instance.Save(0);
				PlayerData.Instance.Load(0);
				SceneRoot.Instance.SceneChange(firstWorldNum, true);
				PlayerData.Instance.RegistToUser("world", firstWorldNum.ToString());
				PlayerData.Instance.playerWorldNum = firstWorldNum;
			});
			// Reset runs as soon as the dialog appears; the Save, the Load and the scene change
			// wait until OK is pressed.
			PlayerData.Instance.Reset();
		}
		else if (PlayerData.Instance.AllSaveData.Count <= 0)
		{
			StartCoroutine(saveDataCreationWait());
		}
		else
		{
			GameObject SaveDataWindow = ReverieUtil.AddChild(player.canvas.gameObject, (Resources.Load("Prefabs/Core/SaveDataWindow") as GameObject));
			SaveDataWindow.transform.localPosition = new Vector3(0, 0, 0);
			SaveDataWindow.GetComponent<SaveDataWindow>().SetUpFromTitle();

		}
	}

	//セーブ中の待ち
	IEnumerator saveDataCreationWait()
	{
		string filePath = Application.persistentDataPath + "/savedata.json";
		// Checks every 0.1 s until the save file exists, then loads slot 0, enters the first world
		// and saves slot 0.
		while (!File.Exists(filePath))
		{
			yield return new WaitForSeconds(0.1f);
		}

		PlayerData.Instance.Load(0);
		SceneRoot.Instance.SceneChange(firstWorldNum, true);
		PlayerData.Instance.Save(0);
	}
}
