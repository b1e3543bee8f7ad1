using System.Globalization;
using UnityEngine;

/// <summary>
/// Option window of the menu: the BGM and SE volumes, kept in the user data and applied at once.
/// </summary>
public class OptionsWindow : MonoBehaviour
{
    public Menu parent;

    public void SetBgmVolume(float volume)
    {
        SetVolume("bgm", volume);
    }

    public void SetSeVolume(float volume)
    {
        SetVolume("se", volume);
    }

    void SetVolume(string key, float volume)
    {
        PlayerData.Instance.RegistToUser(key, volume.ToString(CultureInfo.InvariantCulture));
        AudioManager.Instance.ReloadSettings();
        AudioManager.Instance.ApllyBgmVolume(AudioManager.Instance.bgmVolume);
    }
}
