/*
 * Plays sound effects and looping background music through two shared AudioSources, scaling every
 * request by the seVolume and bgmVolume settings that ReloadSettings reads from PlayerData.
 * Sound-effect clips are loaded from Resources under sound/SE on first use and cached by path. The
 * "unique" variants refuse a path while its entry in a countdown map is alive, and Update ticks
 * those entries down each frame. BGM playback tracks the current path so a repeat request does not
 * restart it, and the fade coroutine can chain into the next track.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, so it stays null until this component's Start has run.
    /// </summary>
    public static AudioManager Instance;
    public AudioSource SEObj;
    public AudioSource BGMObj;
    public float bgmVolume;
    public float seVolume;

    /// <summary>
    /// Path to seconds left before that path may play again through a unique call; shared by both
    /// unique methods, so a 2D and a 3D request for the same path block each other.
    /// </summary>
    private Dictionary<string, float> playingUniqueSEPathes;
    /// <summary>
    /// Cache of sound-effect clips keyed by the path passed in; BGM clips are not stored here and
    /// are loaded again on each change.
    /// </summary>
    private Dictionary<string, AudioClip> clips;

    /// <summary>
    /// Path of the track last started; null after a stop or a toggle-off, which lets the next
    /// PlayBGM with any path load and play again.
    /// </summary>
    string currentBGM = null;
    public string CurrentBgm
    {
        get { return currentBGM; }
    }


    // Start is called before the first frame update
    void Start()
    {
        Instance = this;
        clips = new Dictionary<string, AudioClip>();
        playingUniqueSEPathes = new Dictionary<string, float>();
        // bgmVolume is not set here, so it keeps its serialized value until ReloadSettings runs.
        seVolume = 0.5f;
    }

    //オプションの設定値を読み取り反映する
    public void ReloadSettings()
    {
        // A missing key gets "0.5" written into the user map before parsing, so later reads find
        // the key.
        if (PlayerData.Instance.user.ContainsKey("bgm"))
        {
            // Invariant culture makes "0.5" parse with a dot whatever the device locale is.
            bgmVolume = float.Parse(PlayerData.Instance.user["bgm"], CultureInfo.InvariantCulture);
        }
        else
        {
            PlayerData.Instance.user.Add("bgm", "0.5");
            bgmVolume = float.Parse(PlayerData.Instance.user["bgm"], CultureInfo.InvariantCulture);
        }

        if (PlayerData.Instance.user.ContainsKey("se"))
        {
            seVolume = float.Parse(PlayerData.Instance.user["se"], CultureInfo.InvariantCulture);
        }
        else
        {
            PlayerData.Instance.user.Add("se", "0.5");
            seVolume = float.Parse(PlayerData.Instance.user["se"], CultureInfo.InvariantCulture);
        }
    }


    /// <summary>
    /// Sets the raw volume without multiplying by bgmVolume, unlike PlayBGM.
    /// </summary>
    public void ApllyBgmVolume(float vol)
    {
        if(BGMObj) BGMObj.volume = vol;
    }

    /// <summary>
    /// Effective volume is volume times seVolume, for example 0.8 × 0.5 = 0.4.
    /// </summary>
    public void PlaySE(string path,float volume=1.0f)
    {
        if (clips.ContainsKey(path))
        {
            SEObj.PlayOneShot(clips[path], volume * seVolume);
        }
        else
        {
            AudioClip clip = Resources.Load("sound/SE/" + path) as AudioClip;
            SEObj.PlayOneShot(clip, volume * seVolume);

            clips.Add(path, clip);
        }
    }

    public void PlaySE3D(string path ,AudioSource audioSource,float distance,float volume = 1.0f)
    {
        // The new maxDistance stays on the caller's AudioSource after this call.
        audioSource.maxDistance = distance;

        if (clips.ContainsKey(path))
        {
            audioSource.PlayOneShot(clips[path], volume * seVolume);
        }
        else
        {
            AudioClip clip = Resources.Load("sound/SE/" + path) as AudioClip;
            audioSource.PlayOneShot(clip,volume*seVolume);

            clips.Add(path, clip);
        }
    }

    /// <summary>
    /// Plays a path at most once per 0.1 seconds; calls in between return without sound.
    /// </summary>
    public void PlaySEUnique(string path, float volume = 1.0f)
    {
        if (playingUniqueSEPathes.ContainsKey(path))
        {
            return;
        }
        else
        {
            AudioClip clip = null;
            if (clips.ContainsKey(path))
            {
                clip = clips[path];
            }
            else
            {
                clip = Resources.Load("sound/SE/" + path) as AudioClip;
                clips.Add(path, clip);
            }

            SEObj.PlayOneShot(clip, volume * seVolume);

            playingUniqueSEPathes.Add(path, 0.1f);
        }
    }
    public void PlaySEUnique3D(string path,AudioSource audioSource, float distance , float duration, float volume = 1.0f)
    {
        if (playingUniqueSEPathes.ContainsKey(path))
        {
            return;
        }
        else
        {
            AudioClip clip = null;
            if (clips.ContainsKey(path))
            {
                clip = clips[path];
            }
            else
            {
                clip = Resources.Load("sound/SE/" + path) as AudioClip;
                clips.Add(path, clip);
            }

            audioSource.maxDistance = distance;
            audioSource.PlayOneShot(clip, volume * seVolume);

            // The caller's duration becomes the lockout time, counted down in Update.
            playingUniqueSEPathes.Add(path, duration);
        }
    }

    public void PlayBGM(string path,float volume)
    {
        // Volume is reapplied even when the same track is already playing.
        BGMObj.volume = volume*bgmVolume;
        // Same path as the current one leaves playback running instead of restarting it.
        if (currentBGM != path)
        {
            AudioClip audioClip = Resources.Load("sound/BGM/" + path) as AudioClip;
            BGMObj.clip = audioClip;
            BGMObj.loop = true;
            BGMObj.Play();
            currentBGM = path;
        }
    }

    //BGM再生オンオフトグル
    public void PlayBGMToglle(string path, float volume)
    {
        BGMObj.volume = volume * bgmVolume;
        // Different path loads and plays it; the same path pauses and clears currentBGM, so the
        // next toggle with that path loads and plays it again.
        if (currentBGM != path)
        {
            AudioClip audioClip = Resources.Load("sound/BGM/" + path) as AudioClip;
            BGMObj.clip = audioClip;
            BGMObj.loop = true;
            BGMObj.Play();
            currentBGM = path;
        }
        else
        {
            BGMObj.Pause();
            currentBGM = null;
        }
    }


    //BGM停止
    public void StopBGM()
    {
        currentBGM = null;
        BGMObj.Stop();
    }

    //BGM一時停止
    public void PauseBGM()
    {
        if(BGMObj == null)
        {
            return;
        }
        BGMObj.Pause();
    }

    //BGM一時停止から再生
    public void ResumeBGM()
    {
        if (BGMObj == null)
        {
            return;
        }
        BGMObj.Play();
    }

    //BGMフェードアウト
    public void FadeOutBGM(float duration)
    {
        StartCoroutine(FadeOutCoroutine(duration));
    }

    //フェードアウト後再生
    public void FadeOutAndNext(float duration,string nextBGMPath,float nextVoume)
    {
        // currentBGM already names the next track during the fade, but StopBGM at the end clears
        // it before PlayBGM starts that track.
        currentBGM = nextBGMPath;
        StartCoroutine(FadeOutCoroutine(duration,nextBGMPath,nextVoume));
    }

    //フェードアウトコルーチン
    private IEnumerator FadeOutCoroutine(float _duration,string next ="",float volume = 1)
    {
        // Copy used as the countdown; _duration stays fixed to size each volume step.
        float duration = _duration;
        if (BGMObj != null)
        {
            while (duration >0)
            {
                duration -= 0.1f;
                // Each 0.1-second step removes 0.1/_duration, so a 2-second fade lowers the volume
                // by 0.05 per step, about 1.0 in total.
                BGMObj.volume -= 0.1f / _duration;
                yield return new WaitForSeconds(0.1f);
            }
            // The volume is restored to the base level before stopping, so a chained PlayBGM
            // starts from a normal level.
            BGMObj.volume = bgmVolume;
            StopBGM();
        }

        // FadeOutBGM passes no next track, so in that case the fade only stops the music.
        if(next != "")
        {
            PlayBGM(next, volume);
        }
    }

    private void Update()
    {
        if (playingUniqueSEPathes != null && playingUniqueSEPathes.Count>0)
        {
            // Loops over a copy of the keys so entries can be changed and removed inside the loop.
            List<string> keys = new List<string>(playingUniqueSEPathes.Keys);
            for (int i = 0; i < keys.Count; i++)
            {
                // An entry added with 0.1 is removed on the first frame where the total elapsed
                // time reaches 0.1 seconds.
                playingUniqueSEPathes[keys[i]] -= Time.deltaTime;
                if (playingUniqueSEPathes[keys[i]] <= 0f)
                {
                    playingUniqueSEPathes.Remove(keys[i]);
                }
            }
        }
    }

}
