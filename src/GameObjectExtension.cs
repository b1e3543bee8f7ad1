using UnityEngine;

/// <summary>
/// GameObjectの拡張
/// </summary>
public static class GameObjectExtension
{
	//指定のprefabを子オブジェクトとして作成する (ReverieUtil.AddChild)
	public static GameObject AddChild(this GameObject parent, GameObject prefab)
	{
		// Lets parent.AddChild(prefab) be written in place of ReverieUtil.AddChild.
		return ReverieUtil.AddChild(parent, prefab);
	}
}
