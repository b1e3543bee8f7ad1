/*
 * Shared scene state: the camera, the player and a link to the previous scene.
 */
using UnityEngine;

public class SceneBase : MonoBehaviour {

	public Camera mainCamera;
	public Player player;

	public SceneBase PrevScene;



}
