/*
 * Keeps a registry of ChoicesController objects and treats at most one of them as the current one.
 * activate records the given controller and deactivates every other registered one. hideAll
 * deactivates all of them but keeps the current reference, and show reactivates that reference.
 * Both the static Instance and the list are set in Start, so Regist must not be called before this
 * Start has run.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// カーソル指揮
/// </summary>
public class CursolConductor : MonoBehaviour {

    static CursolConductor instance;
    public static CursolConductor Instance
    {
        get
        {
            return instance;
        }
    }

    public ChoicesController currentController;

    List<ChoicesController> controllers;

    // Use this for initialization
    void Start()
    {
        instance = this;
        controllers = new List<ChoicesController>();
    }

    /// <summary>
    /// 登録
    /// </summary>
    /// <param name="ctrl"></param>
    public void Regist(ChoicesController ctrl)
    {
        controllers.Add(ctrl);
    }

    public void activate(ChoicesController ctrl)
    {
        currentController = ctrl;
        for (int i = 0; i < controllers.Count; i++)
        {
            // Null entries are skipped, including controllers that were destroyed without being
            // removed.
            if (controllers[i] != null && controllers[i] != ctrl)
            {
                controllers[i].Deactivate();
            }
        }
    }

    public void Remove(ChoicesController ctrl)
    {
        controllers.Remove(ctrl);
        // Clearing the reference stops show from reactivating a controller that has been removed.
        if (currentController == ctrl)
        {
            currentController = null;
        }
    }

    /// <summary>
    /// あらゆるコントローラ
    /// </summary>
    public void hideAll()
    {
        for (int i = 0; i < controllers.Count; i++)
        {
            if (controllers[i] != null)
            {
                controllers[i].Deactivate();
            }
        }
    }

    /// <summary>
    /// 現在のレイヤー画面を表示させる
    /// </summary>
    public void show()
    {
        if (currentController != null)
        {
            currentController.Activate();
        }
    }
}
