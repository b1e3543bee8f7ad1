using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Root of the scenes, kept across them. SceneChange records the world as the player's and loads its
/// scene, behind a fade when asked.
/// </summary>
public class SceneRoot : MonoBehaviour
{
    static SceneRoot instance;
    public static SceneRoot Instance
    {
        get { return instance; }
    }

    //フェード用の全画面イメージ
    public Image fadeImage;
    public float fadeTime = 0.5f;

    void Awake()
    {
        instance = this;
        // Kept across loads so that FadeAndLoad, running on this object, survives LoadScene and
        // can fade back in.
        DontDestroyOnLoad(gameObject);
    }

    public void SceneChange(int world, bool isFade)
    {
        PlayerData.Instance.playerWorldNum = world;
        PlayerData.Instance.RegistToUser("world", world.ToString());
        string sceneName = MasterData.instance.worldMaster[world].sceneName;
        if (isFade)
        {
            StartCoroutine(FadeAndLoad(sceneName));
        }
        else
        {
            SceneManager.LoadScene(sceneName);
        }
    }

    IEnumerator FadeAndLoad(string sceneName)
    {
        yield return Fade(0, 1);
        SceneManager.LoadScene(sceneName);
        yield return Fade(1, 0);
    }

    IEnumerator Fade(float from, float to)
    {
        // With fadeTime 0.5 and 0.125 s frames, alpha goes 0, 0.25, 0.5, 0.75. A fadeTime of 0
        // skips the loop.
        for (float t = 0; t < fadeTime; t += Time.deltaTime)
        {
            fadeImage.color = new Color(0, 0, 0, from + (to - from) * t / fadeTime);
            yield return null;
        }
        // The loop ends short of the target, so the target is set exactly here.
        fadeImage.color = new Color(0, 0, 0, to);
    }
}
