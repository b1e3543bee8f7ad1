using UnityEngine;

public class ReverieUtil : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	//指定のprefabを指定の親オブジェクトの子オブジェクトにして、作成したプレハブを返す
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		//オブジェクト作成
		GameObject go = Object.Instantiate(prefab);
		//子設定
		if (go != null && parent != null)
		{
			//transformの参照を取得
			Transform t = go.transform;
			//親を設定
			t.parent = parent.transform;
			//ローカル座標を初期化
			t.localPosition = Vector3.zero;
			//ローカル角度を初期化
			t.localRotation = Quaternion.identity;
			//ローカルスケールを初期化
			t.localScale = Vector3.one;
			//親のレイヤーを設定
			go.layer = parent.layer;
		}

		// With a null parent the instance is returned at the root with its prefab transform.
		return go;
	}


}
