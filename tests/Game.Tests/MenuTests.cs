/*
 * Checks the pause menu, the audio manager and a delayed call in scenes built by World. The menu
 * tests enter the town, open the menu with OpenMenu and step time with Scenes.Run, so that windows
 * removed on a later frame can be seen as gone. The audio tests read back AudioSource state, such
 * as the clips kept in oneShots, volume and isPlaying, and read Sounds() for the effects played.
 * Volume settings go through PlayerData's user values, which are saved and loaded by slot.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : World
{
    [Fact]
    public void EscOpensTheMenuInAGameAndEscAfterAMomentClosesIt()
    {
        // On the title screen, Escape must not open a menu.
        Input.PressKey(KeyCode.Escape);
        Scenes.Run(0.1f);
        Assert.Empty(title.player.canvas.GetComponentsInChildren<Menu>());

        EnterTown();
        Menu menu = OpenMenu();
        // An open menu locks game input.
        Assert.True(InputManager.instance.GetIsRock());
        // Escape 0.05 s after opening leaves the menu open. After a further 0.2 s, the same key
        // closes it and unlocks input.
        Input.PressKey(KeyCode.Escape);
        Scenes.Run(0.05f);
        Assert.True(menu != null);

        Scenes.Run(0.2f);
        Input.PressKey(KeyCode.Escape);
        Scenes.Run(0.05f);
        Assert.True(menu == null);
        Assert.False(InputManager.instance.GetIsRock());
        // Closing is expected to leave just the common close sound in Sounds().
        Assert.Equal(new[] { Common.CLOSE_COMMON_SE }, Sounds());
    }

    [Fact]
    public void MenuShowsOneWindowAtATime()
    {
        EnterTown();
        Menu menu = OpenMenu();
        menu.OpenSaveLoad();
        SaveDataWindow saveLoad = Find<SaveDataWindow>(menu);
        // A window opened from the menu records the menu as its parent.
        Assert.Equal(menu, saveLoad.parent);

        // Opening another window removes the one shown, once the next frame has run.
        menu.OpenOption();
        Scenes.Run(0.05f);
        Assert.True(saveLoad == null);
        Assert.Equal(menu, Find<OptionsWindow>(menu).parent);

        menu.OpenGameEnd();
        Scenes.Run(0.05f);
        Assert.Empty(menu.GetComponentsInChildren<OptionsWindow>());
        Assert.Equal("ゲームを終了しますか？", Find<By2Dialog>(menu).mainText.text);
    }

    [Fact]
    public void ExitQuitsOnYesAndOnlyClosesOnNo()
    {
        EnterTown();
        Menu menu = OpenMenu();
        int quits = 0;
        Application.quitting += () => quits++;
        menu.OpenGameEnd();
        // No closes the dialog without quitting. Yes quits, counted through Application.quitting,
        // which the Application stub raises inside Quit.
        Find<By2Dialog>(menu).OnClickNegative();
        Scenes.Run(0.05f);
        Assert.Equal(0, quits);
        Assert.Empty(menu.GetComponentsInChildren<By2Dialog>());

        menu.OpenGameEnd();
        Find<By2Dialog>(menu).OnClickPositive();
        Assert.Equal(1, quits);
    }

    [Fact]
    public void SoundEffectsPlayAndUniqueOnesWaitForTheirTime()
    {
        AudioManager audio = AudioManager.Instance;
        audio.PlaySE("on09", 1);
        audio.PlaySE("on09", 1);
        // The same name played twice uses the very same clip object both times.
        Assert.Same(audio.SEObj.oneShots[0], audio.SEObj.oneShots[1]);
        Assert.Equal("on09", audio.SEObj.oneShots[0].name);

        AudioSource source = new GameObject("source").AddComponent<AudioSource>();
        audio.PlaySE3D("fire01", source, 30);
        // PlaySE3D plays on the given source and sets its maxDistance to the value passed.
        Assert.Equal(30, source.maxDistance);
        Assert.Equal("fire01", source.oneShots.Single().name);

        // Each unique effect is asked for twice at once and plays once. Two on09 plus one paper00
        // give 3 on the shared source, and one fire01 plus one houkai give 2 on the 3D one.
        audio.PlaySEUnique("paper00");
        audio.PlaySEUnique("paper00");
        audio.PlaySEUnique3D("houkai", source, 100, 1);
        audio.PlaySEUnique3D("houkai", source, 100, 1);
        Assert.Equal(3, audio.SEObj.oneShots.Count);
        Assert.Equal(2, source.oneShots.Count);

        // After 0.2 s, paper00 may play again while houkai is still held back. Houkai plays only
        // after 1.2 s in total.
        Scenes.Run(0.2f);
        audio.PlaySEUnique("paper00");
        audio.PlaySEUnique3D("houkai", source, 100, 1);
        Assert.Equal(4, audio.SEObj.oneShots.Count);
        Assert.Equal(2, source.oneShots.Count);
        Scenes.Run(1f);
        audio.PlaySEUnique3D("houkai", source, 100, 1);
        Assert.Equal(3, source.oneShots.Count);
    }

    [Fact]
    public void MusicPlaysTogglesPausesAndFades()
    {
        AudioManager audio = AudioManager.Instance;
        AudioSource bgm = audio.BGMObj;
        audio.bgmVolume = 0.5f;
        audio.PlayBGM("town", 0.8f);
        Assert.True(bgm.isPlaying && bgm.loop);
        // Volume is bgmVolume times the given level: 0.5 × 0.8 = 0.4.
        Assert.Equal(0.4f, bgm.volume, 3);
        Assert.Equal("town", audio.CurrentBgm);

        audio.PauseBGM();
        Assert.False(bgm.isPlaying);
        audio.ResumeBGM();
        Assert.True(bgm.isPlaying);
        // Toggling the playing track stops it and clears CurrentBgm. Toggling again restarts it.
        audio.PlayBGMToglle("town", 1);
        Assert.False(bgm.isPlaying);
        Assert.Null(audio.CurrentBgm);
        audio.PlayBGMToglle("town", 1);
        Assert.True(bgm.isPlaying);
        audio.StopBGM();
        Assert.False(bgm.isPlaying);

        audio.PlayBGM("town", 1);
        // At 0.3 s into a 0.5 s fade, the track still plays, quieter. Once the fade is over, it
        // has stopped and its volume is back at bgmVolume × 1 = 0.5.
        audio.FadeOutBGM(0.5f);
        Scenes.Run(0.3f);
        Assert.True(bgm.isPlaying && bgm.volume < 0.5f);
        Scenes.Run(0.4f);
        Assert.False(bgm.isPlaying);
        Assert.Equal(0.5f, bgm.volume);

        audio.PlayBGM("town", 1);
        audio.FadeOutAndNext(0.3f, "forest", 1);
        // CurrentBgm names the next track as soon as the fade starts.
        Assert.Equal("forest", audio.CurrentBgm);
        Scenes.Run(0.5f);
        Assert.True(bgm.isPlaying);
        Assert.Equal("forest", audio.CurrentBgm);
    }

    [Fact]
    public void VolumesComeFromUserDataAndTheOptionsWindow()
    {
        AudioManager audio = AudioManager.Instance;
        // Under comma decimals, ReloadSettings must still give a bgmVolume of 0.5, and the se
        // value stays stored as the text "0.5".
        WithCommaDecimals(audio.ReloadSettings);
        Assert.Equal(0.5f, audio.bgmVolume);
        Assert.Equal("0.5", PlayerData.Instance.user["se"]);

        EnterTown();
        Menu menu = OpenMenu();
        menu.OpenOption();
        OptionsWindow options = Find<OptionsWindow>(menu);
        // The options setters change both the manager and the playing source. They store the se
        // value with a point even under comma decimals.
        options.SetBgmVolume(0.25f);
        WithCommaDecimals(() => options.SetSeVolume(0.75f));
        Assert.Equal(0.25f, audio.bgmVolume);
        Assert.Equal(0.25f, audio.BGMObj.volume);
        Assert.Equal(0.75f, audio.seVolume);
        Assert.Equal("0.75", PlayerData.Instance.user["se"]);

        // Loading slot 1 brings back the 0.25 saved there over the later 1 and applies it to the
        // playing source.
        PlayerData.Instance.Save(1);
        options.SetBgmVolume(1f);
        PlayerData.Instance.Load(1);
        Assert.Equal(0.25f, audio.bgmVolume);
        Assert.Equal(0.25f, audio.BGMObj.volume);
    }

    [Fact]
    public void ExecutLatorRunsTheActionAfterItsDelay()
    {
        bool ran = false;
        // With a 0.5 s delay, the action has not run after 0.4 s and has run after 0.6 s.
        Common.Instance.ExecutLator(0.5f, () => ran = true);
        Scenes.Run(0.4f);
        Assert.False(ran);
        Scenes.Run(0.2f);
        Assert.True(ran);
    }
}
