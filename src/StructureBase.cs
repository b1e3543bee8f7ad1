/*
 * Represents a breakable scene object that is registered with GameScene from its first Update
 * until it breaks or is destroyed. A trigger contact from any layer except 6 breaks it once: it
 * spawns breakObject in its place and plays the collapse sound through a child audio object
 * created in Start. It then sets the animator's isDown flag and unregisters.
 */
using UnityEngine;

public class StructureBase : MonoBehaviour {

    public GameObject breakObject;
    public Transform fieldObjectBase;
    public Transform model;
    public GameObject HoukaiAudio;
    public Vector2 size;

    public string structureTag;

    private bool isDown;

    protected bool isFirstUpdate;
    GameObject houkaiSEobj;

    private void Start()
    {
        isDown = false;
        if (HoukaiAudio != null)
        {
            houkaiSEobj = Instantiate(HoukaiAudio);
            houkaiSEobj.transform.parent = this.transform;
            houkaiSEobj.transform.localPosition = Vector3.zero;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == 6)
        {
            return;
        }
        // isDown makes sure the break happens only once per object.
        if (isDown)
        {
            return;
        }
        GameObject breakObj = Instantiate(breakObject);
        breakObj.transform.SetParent(transform.parent);
        breakObj.transform.position = transform.position;
        breakObj.transform.localRotation = transform.localRotation;
        if(houkaiSEobj != null)
        {
            AudioManager.Instance.PlaySEUnique3D("houkai", houkaiSEobj.GetComponent<AudioSource>(), 100, 1, 1);
        }
        isDown = true;
        gameObject.GetComponent<Animator>().SetBool("isDown", true);

        GameScene.instance.RemoveStructure(this);
    }

    private void Update()
    {
        // Registration waits for the first Update rather than Start; subclasses with their own
        // Update call FirstUpdate themselves.
        if(!isFirstUpdate)
        {
            isFirstUpdate = true;
            FirstUpdate();
        }
    }

    protected void FirstUpdate()
    {
        GameScene.instance.AddStructure(this);

    }

    private void OnDestroy()
    {
        GameScene.instance.RemoveStructure(this);
    }
}
