/*
 * Drives the title screen and the save-slot windows end to end. Each test inherits from World a
 * freshly built title scene and an empty save folder. It calls the UI handlers directly, such as
 * GoStageSelect, dialog clicks and list paging. It then advances simulated time with Scenes.Run so
 * that fades and scene loads can finish. Finally it checks the active scene, the PlayerData state,
 * the save file on disk and the names of the sound effects played. The helpers OpenSaveList and
 * SlotPanelFromTitle seed PlayerData and save a slot before opening the list, so each test starts
 * from a known slot layout.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class TitleTests : World
{
    [Fact]
    public void TitleStartSpawnsThePlayerAndLocksInput()
    {
        // World's constructor already ran the title scene for 0.1 s, which is long enough for the
        // player to be spawned under the spawn point.
        Assert.NotNull(title.player);
        Assert.Equal(title.PlayerSpawnPoint, title.player.transform.parent);
        // GetIsRock returning true is what these tests treat as player input being held; the
        // in-game load test later expects it false once the menu closes.
        Assert.True(InputManager.instance.GetIsRock());
    }

    [Fact]
    public void NewGameWithoutSaveFileAsksThenStartsInTheFirstWorld()
    {
        // With no savedata.json in the fresh folder, GoStageSelect puts an OKDialog on
        // DialogCanvas instead of opening the save list.
        title.GoStageSelect();
        OKDialog dialog = Find<OKDialog>(DialogCanvas.instance.canvas.transform);
        Assert.Equal("セーブデータがありません。新しいデータを作成します", dialog.mainText.text);

        dialog.OnClickPositive();
        // 1.2 s covers the fade, the load and the fade back;
        // SceneChangeRecordsTheWorldAndFadesAroundTheLoad shows the load itself landing between
        // 0.45 s and 0.55 s.
        Scenes.Run(1.2f);

        Assert.Equal("Town", SceneManager.GetActiveScene().name);
        Assert.Equal(104201, PlayerData.Instance.playerWorldNum);
        Assert.True(PlayerData.Instance.IsLoaded);
        // The slot's meta keeps the world number as a string, while playerWorldNum holds it as an
        // int.
        Assert.Equal("104201", PlayerData.Instance.getMeta(0)["world"]);
        Assert.True(File.Exists(Path.Combine(dataPath, "savedata.json")));
    }

    [Fact]
    public void EmptySaveTableWaitsForTheFileThenStartsSlotZero()
    {
        string file = Path.Combine(dataPath, "savedata.json");
        Directory.CreateDirectory(dataPath);
        // Writing "{}" yields an empty save table, which is then deleted so that GoStageSelect
        // finds no file at all.
        File.WriteAllText(file, "{}");
        Assert.Empty(PlayerData.Instance.AllSaveData);
        File.Delete(file);

        title.GoStageSelect();
        Scenes.Run(0.5f);
        // After 0.5 s with no file, slot 0 still has no meta, so the start does not go ahead on
        // its own.
        Assert.Null(PlayerData.Instance.getMeta(0));

        // Recreating the file lets the pending start finish: slot 0 gets meta and Town loads
        // within the next 1.2 s.
        File.WriteAllText(file, "{}");
        Scenes.Run(1.2f);
        Assert.NotNull(PlayerData.Instance.getMeta(0));
        Assert.Equal("Town", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ContinueOpensTheSaveListOnThePlayersCanvas()
    {
        // One saved slot is enough to send GoStageSelect to the save list on the player's canvas
        // instead of the new-game dialog.
        PlayerData.Instance.Save(1);
        title.GoStageSelect();
        SaveDataWindow window = Find<SaveDataWindow>(title.player.canvas);
        Assert.True(window.dialog.fromTitle);
    }

    /// <summary>
    /// Seeds slot 2 with a player name and an aoi value of "3", then overwrites its playTime in
    /// AllSaveData (keyed by the string "2") after Save. The 0.1 s run lets the window appear
    /// before it is looked up.
    /// </summary>
    SaveDataWindow OpenSaveList()
    {
        PlayerData.Instance.RegistToUser("PlayerName", "Taro");
        PlayerData.Instance.RegistToUser("aoi", "3");
        PlayerData.Instance.Save(2);
        // 3725 s is 1 h 2 min 5 s; the row shows it as "1:02", so the format is hours:minutes and
        // the seconds are dropped.
        PlayerData.Instance.AllSaveData["2"].playTime = 3725;
        title.GoStageSelect();
        Scenes.Run(0.1f);
        return Find<SaveDataWindow>(title.player.canvas);
    }

    [Fact]
    public void SaveListShowsSlotsFourAPageAndWraps()
    {
        SaveDataWindow window = OpenSaveList();
        // 98 rows at four per page make 24 full pages plus a last page with rows 96 and 97.
        Assert.Equal(98, window.contnts.Count);
        Assert.Equal(new[] { 0, 1, 2, 3 }, Shown(window));

        // Row index i shows slot i + 1, so row 1 is the slot-2 data seeded above.
        SaveDataWindowContent used = window.contnts[1].GetComponent<SaveDataWindowContent>();
        Assert.Equal("No : 2", used.numberText.text);
        Assert.Equal("1:02", used.playTimeText.text);
        Assert.Equal("はじまりの町", used.worldText.text);
        Assert.Equal("Taro", used.playerNameText.text);
        // Only aoi was registered, so only aoi's image is active.
        Assert.True(used.aoiImage.activeSelf);
        Assert.False(used.aliceImage.activeSelf);
        // Row 2 is slot 3, which was never saved: its time reads "0:00" and its world text is
        // empty.
        SaveDataWindowContent empty = window.contnts[2].GetComponent<SaveDataWindowContent>();
        Assert.Equal("0:00", empty.playTimeText.text);
        Assert.Equal("", empty.worldText.text);

        window.OnClickNext();
        Assert.Equal(new[] { 4, 5, 6, 7 }, Shown(window));
        // The first Preb goes back to page one and the second wraps to the short last page; Next
        // from there wraps forward to the first page.
        window.OnClickPreb();
        window.OnClickPreb();
        Assert.Equal(new[] { 96, 97 }, Shown(window));
        window.OnClickNext();
        Assert.Equal(new[] { 0, 1, 2, 3 }, Shown(window));
    }

    /// <summary>
    /// Lists the indices of the active rows, which are the rows on the current page.
    /// </summary>
    static int[] Shown(SaveDataWindow window) =>
        Enumerable.Range(0, window.contnts.Count).Where(i => window.contnts[i].activeSelf).ToArray();

    [Fact]
    public void RowClickShowsTheSlotPanelAndBackHidesIt()
    {
        SaveDataWindow window = OpenSaveList();
        // Clicking a row opens the slot panel behind a gray mask; the aoi value "3" becomes
        // "Lv:3", and alice's level is hidden because no alice value was registered.
        window.contnts[1].GetComponent<SaveDataWindowContent>().OnClick();

        Assert.True(window.grayMask.activeSelf);
        Assert.Equal("No.2", window.dialog.numberText.text);
        Assert.Equal("プレイ時間 1:02", window.dialog.playTimeText.text);
        Assert.Equal("はじまりの町", window.dialog.worldText.text);
        Assert.Equal("Lv:3", window.dialog.aoiLevel.text);
        Assert.False(window.dialog.aliceLevel.gameObject.activeSelf);
        // Clicking an empty row while the panel is open refills the panel, so stale text from slot
        // 2 must not remain.
        window.contnts[2].GetComponent<SaveDataWindowContent>().OnClick();
        Assert.Equal("", window.dialog.worldText.text);

        window.dialog.OnClickBack();
        Assert.False(window.grayMask.activeSelf);
    }

    /// <summary>
    /// Saves slot 1 with world 104202, then calls Reset, so any world that a later load reaches has
    /// to come from the slot. ShowDialog takes the slot number, not the row index.
    /// </summary>
    SaveLoadConfirmDialog SlotPanelFromTitle(int id)
    {
        PlayerData.Instance.RegistToUser("world", "104202");
        PlayerData.Instance.Save(1);
        PlayerData.Instance.Reset();
        title.GoStageSelect();
        Scenes.Run(0.1f);
        SaveDataWindow window = Find<SaveDataWindow>(title.player.canvas);
        window.ShowDialog(id);
        return window.dialog;
    }

    [Fact]
    public void LoadChangesToTheSlotsWorld()
    {
        SlotPanelFromTitle(1).OnClickLoad();
        Scenes.Run(1.2f);
        Assert.Equal("Forest", SceneManager.GetActiveScene().name);
        Assert.Equal(104202, PlayerData.Instance.playerWorldNum);
    }

    [Fact]
    public void LoadOfAnEmptySlotStartsTheFirstWorld()
    {
        // Slot 5 was never saved, and loading it falls back to Town, the same scene a new game
        // starts in.
        SlotPanelFromTitle(5).OnClickLoad();
        Scenes.Run(1.2f);
        Assert.Equal("Town", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void LoadInAGameAsksFirstThenClosesTheMenu()
    {
        // Save(1) followed by Load(1) gives the in-game menu a real slot to load from.
        PlayerData.Instance.Save(1);
        PlayerData.Instance.Load(1);
        EnterTown();
        Menu menu = OpenMenu();
        menu.OpenSaveLoad();
        Scenes.Run(0.1f);
        SaveDataWindow window = Find<SaveDataWindow>(menu);

        window.ShowDialog(1);
        window.dialog.OnClickLoad();
        By2Dialog ask = Find<By2Dialog>(window);
        Assert.Equal("このデータをロードしますか？今の進行状況は失われます", ask.mainText.text);
        // Nothing is loaded before the confirmation dialog is answered, so the scene is still
        // Town.
        Assert.Equal("Town", SceneManager.GetActiveScene().name);

        ask.OnClickPositive();
        Scenes.Run(0.1f);
        // Unity's == reports a destroyed object as null, which is how this checks that the menu
        // was closed.
        Assert.True(menu == null);
        Assert.False(InputManager.instance.GetIsRock());
        Assert.Contains(Common.CLOSE_COMMON_SE, Sounds());
    }

    [Fact]
    public void SaveToANewSlotSavesAtOnceAndAUsedSlotAsksFirst()
    {
        SaveDataWindow window = OpenSaveList();
        window.ShowDialog(3);
        // Slot 3 is empty, so Save writes at once with no confirmation; its row (index 2)
        // refreshes and the mask goes away.
        window.dialog.OnClickSave();
        Assert.NotNull(PlayerData.Instance.getMeta(3));
        Assert.Equal("はじまりの町", window.contnts[2].GetComponent<SaveDataWindowContent>().worldText.text);
        Assert.False(window.grayMask.activeSelf);

        PlayerData.Instance.RegistToUser("PlayerName", "Hanako");
        window.ShowDialog(2);
        window.dialog.OnClickSave();
        // Slot 2 is already used, so Save first shows a By2Dialog, and the old name stays in the
        // slot until the dialog's positive button is pressed.
        Assert.Equal("Taro", PlayerData.Instance.getMeta(2)["PlayerName"]);
        Find<By2Dialog>(window).OnClickPositive();
        Assert.Equal("Hanako", PlayerData.Instance.getMeta(2)["PlayerName"]);

        OKDialog saved = Find<OKDialog>(window);
        Assert.Equal("No.2にセーブしました", saved.mainText.text);
        saved.OnClickPositive();
        Assert.False(window.grayMask.activeSelf);
    }

    [Fact]
    public void DeleteWarnsThenDeletesAndRefreshesTheRow()
    {
        SaveDataWindow window = OpenSaveList();
        window.ShowDialog(2);
        window.dialog.OnClickDelete();
        By2Dialog warning = Find<By2Dialog>(window);
        Assert.Equal("警告", warning.titleText.text);
        // The delete warning does not delete anything on its own; the slot's meta survives until
        // the warning is confirmed.
        Assert.NotNull(PlayerData.Instance.getMeta(2));

        warning.OnClickPositive();
        Assert.Null(PlayerData.Instance.getMeta(2));
        // Confirming clears the slot's meta and empties its row (index 1) in place.
        Assert.Equal("", window.contnts[1].GetComponent<SaveDataWindowContent>().worldText.text);
        Assert.Equal("", window.contnts[1].GetComponent<SaveDataWindowContent>().playerNameText.text);
        Assert.Contains("fire01", Sounds());
    }

    [Fact]
    public void DialogsRunTheirActionsAndClose()
    {
        GameObject parent = DialogCanvas.instance.canvas;
        string ran = "";
        By2Dialog yes = By2Dialog.Create(parent, "t", "m", "yes", "no", () => ran += "yes", () => ran += "no");
        yes.OnClickPositive();
        // The trailing true creates a variant of the dialog. Only the positive action of the first
        // dialog and the negative action of the second are clicked, so each adds one word.
        By2Dialog no = By2Dialog.Create(parent, "t", "m", "yes", "no", () => ran += "yes", () => ran += "no", true);
        no.OnClickNegative();
        OKDialog ok = OKDialog.Create(parent, "t", "m", "OK", () => ran += "ok");
        ok.OnClickPositive();
        // A null action is accepted: pressing OK only closes the dialog and adds nothing to ran.
        OKDialog caution = OKDialog.Create(parent, "t", "m", "OK", null, true);
        caution.OnClickPositive();
        Scenes.Run(0.1f);

        Assert.Equal("yesnook", ran);
        Assert.Equal(new[] { "on09", "close04", "close04", "close04" }, Sounds());
        // After one 0.1 s run, all four dialogs compare equal to null through Unity's
        // destroyed-object equality.
        Assert.True(yes == null && no == null && ok == null && caution == null);
    }

    [Fact]
    public void StoryFlagsAreKeptPerSave()
    {
        // Entering the state writes flag 3 true and then ANDs flags 3 and 4. Flag 4 is unset, so
        // Result is 0.
        FlagControll write = Behaviour<FlagControll>(("paramName", "Result"), ("writeFlagNumbers", new System.Collections.Generic.List<int> { 3 }),
            ("readflagNumbers", new System.Collections.Generic.List<int> { 3, 4 }));
        var animator = new GameObject("a").AddComponent<Animator>();
        write.OnStateEnter(animator, default, 0);
        Assert.Equal(0, animator.GetInteger("Result"));
        Assert.True(PlayerData.Instance.ReadFromFlags(3));
        Assert.False(PlayerData.Instance.ReadFromFlags(4));

        // Save(1) captures the flags; the two changes made afterwards are undone by Load(1).
        PlayerData.Instance.Save(1);
        PlayerData.Instance.WriteToFlags(3, false);
        PlayerData.Instance.WriteToFlags(4, true);
        PlayerData.Instance.Load(1);
        Assert.True(PlayerData.Instance.ReadFromFlags(3));
        Assert.False(PlayerData.Instance.ReadFromFlags(4));

        // With orOperation, flags 3 OR 4 gives 1. With reads of 4 and 5, both unset, it gives 0.
        Scenes.Set(write, "orOperation", true);
        write.OnStateEnter(animator, default, 0);
        Assert.Equal(1, animator.GetInteger("Result"));
        Scenes.Set(write, "readflagNumbers", new System.Collections.Generic.List<int> { 4, 5 });
        write.OnStateEnter(animator, default, 0);
        Assert.Equal(0, animator.GetInteger("Result"));

        Scenes.Set(write, "orOperation", false);
        // readInverce with the single flag 3, which is true, turns the result into 0.
        Scenes.Set(write, "readInverce", true);
        Scenes.Set(write, "readflagNumbers", new System.Collections.Generic.List<int> { 3 });
        write.OnStateEnter(animator, default, 0);
        Assert.Equal(0, animator.GetInteger("Result"));
    }

    [Fact]
    public void SaveFileIsReadBackByTheNextGame()
    {
        PlayerData.Instance.RegistToUser("PlayerName", "Taro");
        PlayerData.Instance.Save(4);
        // Clears the PlayerData singleton, so the next access reads savedata.json again and starts
        // with an empty user table.
        NewPlayerData();

        Assert.Equal("Taro", PlayerData.Instance.getMeta(4)["PlayerName"]);
        Assert.False(PlayerData.Instance.user.ContainsKey("PlayerName"));
        // Slot 9 was never saved, so Load(9) leaves the user table as it was.
        PlayerData.Instance.Load(9);
        Assert.False(PlayerData.Instance.user.ContainsKey("PlayerName"));
        PlayerData.Instance.Load(4);
        Assert.Equal("Taro", PlayerData.Instance.user["PlayerName"]);
    }

    [Fact]
    public void SceneChangeRecordsTheWorldAndFadesAroundTheLoad()
    {
        // The world number is written into user["world"] as soon as SceneChange is called, before
        // any loading happens.
        SceneRoot.Instance.SceneChange(104202, true);
        Assert.Equal("104202", PlayerData.Instance.user["world"]);
        Scenes.Run(0.45f);
        Assert.NotEqual("Forest", SceneManager.GetActiveScene().name);
        // At 0.45 s the screen is almost fully faded out (alpha above 0.8) and Forest is not
        // loaded yet; it loads by 0.55 s and the fade clears by 1.15 s.
        Assert.True(SceneRoot.Instance.fadeImage.color.a > 0.8f);

        Scenes.Run(0.1f);
        Assert.Equal("Forest", SceneManager.GetActiveScene().name);
        Scenes.Run(0.6f);
        Assert.Equal(0, SceneRoot.Instance.fadeImage.color.a);

        // With false there is no fade, so a single 0.01 s frame is enough to switch to Town and
        // update playerWorldNum.
        SceneRoot.Instance.SceneChange(104201, false);
        EngineHost.Frame(0.01f);
        Assert.Equal("Town", SceneManager.GetActiveScene().name);
        Assert.Equal(104201, PlayerData.Instance.playerWorldNum);
    }
}
