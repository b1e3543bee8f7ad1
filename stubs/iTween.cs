// Stand-in for the iTween tweening library, written for this project: Hash builds the argument table;
// MoveTo and ScaleTo move or scale the object to x, y, z over "time" seconds ("isLocal" moves the local
// position), frame by frame, in a straight line.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    bool scale, isLocal;
    Vector3 from, to;
    float time, elapsed;

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    public static void MoveTo(GameObject target, Hashtable args) => Launch(target, args, false);
    public static void ScaleTo(GameObject target, Hashtable args) => Launch(target, args, true);

    static void Launch(GameObject target, Hashtable args, bool scale)
    {
        var tween = target.AddComponent<iTween>();
        tween.scale = scale;
        tween.isLocal = args.ContainsKey("isLocal") && (bool)args["isLocal"];
        Vector3 start = tween.from = tween.Current();
        tween.to = new Vector3(Get(args, "x", start.x), Get(args, "y", start.y), Get(args, "z", start.z));
        tween.time = Get(args, "time", 1);
    }

    static float Get(Hashtable args, string key, float otherwise) => args.ContainsKey(key) ? Convert.ToSingle(args[key]) : otherwise;

    Vector3 Current() => scale ? transform.localScale : isLocal ? transform.localPosition : transform.position;

    void Update()
    {
        elapsed += Time.deltaTime;
        float k = time <= 0 ? 1 : Mathf.Clamp(elapsed / time, 0, 1);
        Vector3 v = from + (to - from) * k;
        if (scale) transform.localScale = v;
        else if (isLocal) transform.localPosition = v;
        else transform.position = v;
        if (k >= 1) Destroy(this);
    }
}
