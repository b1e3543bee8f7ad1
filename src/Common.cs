using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// SEの指定、その他小技、よく使う処理
/// </summary>
public class Common : MonoBehaviour
{
    /// <summary>
    /// Null until some Common's Start runs. If several exist, the last to start wins.
    /// </summary>
    public static Common Instance
    {
        get
        {
            return instance;
        }
    }
    static Common instance = null;
    #region SE
    /// <summary>
    /// ボタンクリック音
    /// </summary>
    public static string BUTTON_COMMON_SE = "on09";

    /// <summary>
    /// ページめくり音（文字送り演出なし)
    /// </summary>
    public static string PAGE_COMMON_SE = "paper01";

    /// <summary>
    /// ページめくり音(文字送り演出あり)
    /// </summary>
    public static string PAGE_COMMON_SE2 = "paper00";

    /// <summary>
    /// ページめくり音(ページめくり演出)
    /// </summary>
    public static string PAGE_COMMON_SE3 = "paper00";

    /// <summary>
    /// 閉じる音
    /// </summary>
    public static string CLOSE_COMMON_SE = "close04";

    /// <summary>
    /// 選択音（椅子音）
    /// </summary>
    public static string CHOICE_COMMON_SE = "close07";

    /// <summary>
    /// アイコンを押下した時の音
    /// </summary>
    public static string PICON_COMMON_SE = "cursor15_a";

    #endregion

    [RuntimeInitializeOnLoadMethod]
    static void OnRuntimeMethodLoad()
    {
    }

    // Use this for initialization
    void Start()
    {
        instance = this;
    }

    /// <summary>
    /// 遅らせて実行
    /// </summary>
    /// <param name="delay"></param>
    /// <param name="action"></param>
    public void ExecutLator(float delay, System.Action action)
    {
        // The coroutine belongs to this object. If it is disabled or destroyed first, the action
        // never runs.
        StartCoroutine(_ExecutLator(delay, action));
    }

    static IEnumerator _ExecutLator(float delay, System.Action action)
    {
        // WaitForSeconds uses scaled time, so a timeScale of 0 holds the action back.
        yield return new WaitForSeconds(delay);
        action();
    }
}
