/*
 * Gameplay scene root, reachable through the static instance. Start spawns the player under
 * PlayerSpawnPoint, using the VR prefab only when VR input is both active and initialised, and
 * keeps lists of characters and structures that other code adds and removes. The tag queries scan
 * those lists and return new lists of matches. LateUpdate resets the VR view on each frame until
 * about 0.1 s of frame time has passed.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameScene : SceneBase {

	public static GameScene	instance;

	public List<CharacterBase> characters;

	public List<StructureBase> structures;


	public Transform PlayerSpawnPoint = null;



	public int spawnLimit;
	public float despawnDistance;


	[SerializeField]
	GameObject	playerPrefab = null;

	[SerializeField]
	GameObject playerPrefabForVR = null;

	float setUpTimer = 0.0f;



	// Use this for initialization
	void Start () 
	{
		instance = this;
		// Both lists are replaced here, so anything added before Start runs is discarded.
		characters = new List<CharacterBase> ();
		structures = new List<StructureBase> ();
		setUpTimer = 0.0f;
		// A player is spawned only when a spawn point is set and no player is assigned yet.
		if ( PlayerSpawnPoint != null && player == null ) 
		{
			GameObject playerPrefabToAdd = playerPrefab; 
			if(InputManager.isVR && InputManager.isInit)
			{
				playerPrefabToAdd = playerPrefabForVR;
			}
			GameObject go = ReverieUtil.AddChild ( PlayerSpawnPoint.gameObject, playerPrefabToAdd );
			player = go.GetComponent<Player> ();
			mainCamera = player.mainCamera;
		} 
	}

    // Update is called once per frame
    private void LateUpdate() 
	{
		//ロード後にVR視点を強制的に設置
		// Only the VR rig spawned in Start is reset; the flat player's camera keeps its height.
		if(InputManager.isVR && InputManager.isInit && setUpTimer < 0.1f)
		{
			player.ResetVRPosition();
			setUpTimer +=Time.deltaTime;
		}
	}

	public void AddCharacter( CharacterBase chara )
	{
		characters.Add (chara);
	}

	public void AddStructure( StructureBase str )
	{
		structures.Add (str);
	}

	public void removeCharacter ( CharacterBase chara )
	{
		characters.Remove (chara);
	}

	public void RemoveStructure( StructureBase str )
	{
		structures.Remove (str);
	}

	public List<StructureBase> AskStructureWithTag(string tagName)
	{
		List<StructureBase> tagged = new List<StructureBase>();
		for(int i = 0; i < structures.Count ; i ++)
		{
			if(structures[i].structureTag == tagName)
				tagged.Add(structures[i]);
		}

		return tagged;
	}

	public List<CharacterBase> AskCharacterWithTag(string tagName)
	{
		List<CharacterBase> tagged = new List<CharacterBase>();
		for(int i = 0; i < characters.Count ; i ++)
		{
			if(characters[i].characterTag == tagName)
				tagged.Add(characters[i]);
		}

		return tagged;
	}


}
