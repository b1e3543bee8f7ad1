using UnityEngine;

/// <summary>
/// One layer of choices. It registers with the CursolConductor, which shows or hides it.
/// </summary>
public class ChoicesController : MonoBehaviour
{
    //表示・非表示を切り替えるレイヤー
    public GameObject layer;

    //前に操作していたコントローラ
    public ChoicesController preSelf;

    void Start()
    {
        CursolConductor.Instance.Regist(this);
    }

    public void Activate()
    {
        layer.SetActive(true);
    }

    public void Deactivate()
    {
        layer.SetActive(false);
    }

    void OnDestroy()
    {
        CursolConductor.Instance.Remove(this);
    }
}
