/*
 * Exercises speech bubbles and the turn taking around them in the town scene, whose single
 * character and Animator the constructor takes. A character's talk puts a TextWindow under the
 * PlayerScreenCanvas, and the tests read its name and message while stepping time with Scenes.Run.
 * A bubble ends by a click, by its own timer, or when another speaker takes the turn. Ending is
 * read from the isEnd bool of the window's private animator, and ended bubbles still count in
 * Bubbles(). TalkEventController grants turns by priority, and the dialogs hand a choice or a name
 * to the animators or to PlayerData.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TalkTests : World
{
    readonly CharacterBase aoi;
    readonly Animator face;

    public TalkTests()
    {
        EnterTown();
        aoi = GameScene.instance.characters.Single();
        face = aoi.GetComponent<Animator>();
    }

    static TextWindow[] Bubbles() => PlayerScreenCanvas.instance.GetComponentsInChildren<TextWindow>();
    /// <summary>
    /// Reads the window's private animator through Field. Its isEnd bool marks a finished bubble.
    /// </summary>
    static bool Ended(TextWindow w) => ((Animator)Field(w, "animator")).GetBool("isEnd");

    [Fact]
    public void CharacterTalksInABubbleWithItsFaceAndLips()
    {
        aoi.talk(1000001, 1f);
        TextWindow bubble = Bubbles().Single();
        Assert.Equal("アオイ", bubble.characterName.text);
        // With no player name registered, the [player] placeholder stays in the text.
        Assert.Equal("こんにちは、[player]さん！", bubble.textMessage.text);
        // The talk sets Face 1. The mouth moves after 0.1 s and is closed again once the 1 s talk
        // has passed.
        Assert.Equal(1, face.GetInteger("Face"));
        Scenes.Run(0.1f);
        Assert.Equal(1, face.GetInteger("Mouth"));
        Scenes.Run(1f);
        Assert.Equal(0, face.GetInteger("Mouth"));
        Assert.Contains("serihuWindow", Sounds());

        Scenes.Run(0.5f);
        // A click half a second later ends the bubble and resets Face to 0.
        Click();
        Assert.True(Ended(bubble));
        Assert.Equal(0, face.GetInteger("Face"));

        aoi.talk(1000002, 1f);
        // Talk 1000002 is shown under the name アリス and leaves this character's Face at 0.
        Assert.Equal("アリス", Bubbles().Last().characterName.text);
        Assert.Equal(0, face.GetInteger("Face"));
    }

    [Fact]
    public void TalkBehaviourTalksOnEntryOrAfterItsDelay()
    {
        // Without a delay, the Talk behaviour speaks on entry.
        Talk now = Behaviour<Talk>(("talkID", 1000001), ("duration", 2f));
        now.OnStateEnter(face, default, 0);
        Assert.Single(Bubbles());

        Talk later = Behaviour<Talk>(("talkID", 1000002), ("duration", 2f), ("delay", 0.5f), ("isNoDrive", true));
        later.OnStateEnter(face, default, 0);
        EngineHost.Frame(0.3f);
        // With a 0.5 s delay, nothing appears at 0.3 s. At 0.6 s an update speaks, and a second
        // update in the same frame does not speak again.
        later.OnStateUpdate(face, default, 0);
        Assert.Single(Bubbles());
        EngineHost.Frame(0.3f);
        later.OnStateUpdate(face, default, 0);
        later.OnStateUpdate(face, default, 0);
        Assert.Equal(2, Bubbles().Length);
        Assert.False(Bubbles().Last().isDrive);
    }

    [Fact]
    public void AClickEndsADrivenBubbleAfterAMomentAndMovesTheEventOn()
    {
        aoi.talk(1000001, 5f);
        TextWindow bubble = Bubbles().Single();
        Input.ReleaseMouse(0);
        EngineHost.Frame(0.1f);
        // A click 0.1 s into a 5 s talk neither ends the bubble nor lets ForceEnd succeed.
        Click();
        Assert.False(Ended(bubble));
        Assert.False(bubble.ForceEnd());

        Scenes.Run(1.5f);
        // After 1.6 s in total, a click ends the bubble and sets GoNext, moving the character's
        // event on.
        Click();
        Assert.True(Ended(bubble));
        Assert.True(face.GetBool("GoNext"));

        // With false as third argument, a click does not end the bubble.
        aoi.talk(1000002, 5f, false);
        Scenes.Run(1.6f);
        Click();
        Assert.False(Ended(Bubbles().Last()));
    }

    [Fact]
    public void TurnsGoByPriority()
    {
        CharacterBase bob = Scenes.BuildCharacter<CharacterBase>(GameScene.instance.transform, "bob", new Vector3(2, 0, 5));
        MobCharacters carol = AddMob(new Vector3(-2, 0, 5));
        carol.conductor.priority = 1;
        Scenes.Run(0.1f);

        aoi.talk(1000001, 5f);
        TextWindow first = Bubbles().Single();
        // While aoi holds the turn, bob's talk shows nothing. Aoi's next talk ends the first
        // bubble and opens a second.
        bob.talk(1000002, 5f);
        Assert.Single(Bubbles());

        aoi.talk(1000003, 5f);
        Assert.True(Ended(first));
        TextWindow second = Bubbles().Last();
        Assert.False(Ended(second));

        // Carol's priority 1 ends aoi's bubble and takes the turn. Aoi's talk is then refused, and
        // carol's GoNext stays false until down releases carol's conductor. After that, aoi can
        // talk again.
        carol.talk(1020011, 5f);
        Assert.True(Ended(second));
        Assert.Equal(3, Bubbles().Length);
        aoi.talk(1000001, 5f);
        Assert.Equal(3, Bubbles().Length);
        Assert.False(carol.GetComponent<Animator>().GetBool("GoNext"));
        TalkEventController.instance.down(carol.conductor);
        aoi.talk(1000001, 5f);
        Assert.Equal(4, Bubbles().Length);
    }

    [Fact]
    public void MobTalkRunsItsEventLineByLineAndStopsWhenThePlayerLeaves()
    {
        MobCharacters mob = AddMob(new Vector3(0, 0, 3));
        mob.conductor.animators.Clear();
        Scenes.Run(0.1f);
        Scenes.Set(mob, "knowledge", 1);
        Animator animator = mob.GetComponent<Animator>();

        // startMobTalk(2) shows the first line under the mob's name. Each click after 1.6 s shows
        // the next line, and only the click on the last line sets GoNext.
        mob.Call_C("startMobTalk(2)", "Result");
        Assert.Equal("いい天気ですね。", Bubbles().Single().textMessage.text);
        Assert.Equal("mob", Bubbles().Single().characterName.text);
        Scenes.Run(1.6f);
        Click();
        Assert.Equal("散歩日和です。", Bubbles().Last().textMessage.text);
        Assert.False(animator.GetBool("GoNext"));
        Scenes.Run(1.6f);
        Click();
        Assert.True(animator.GetBool("GoNext"));

        animator.SetBool("GoNext", false);
        mob.Call_C("startMobTalk(0)", "Result");
        TextWindow bubble = Bubbles().Last();
        // Moving the player to z 30, 27 units from the mob at z 3, ends the bubble. Within one
        // short run, it also drops the mob's conductor from the controller.
        GameScene.instance.player.transform.position = new Vector3(0, 0, 30);
        Scenes.Run(0.05f);
        Assert.True(Ended(bubble));
        Assert.False(TalkEventController.instance.IsContainConductor(mob.conductor));
    }

    [Fact]
    public void BubbleNamesThePlayerFitsItsTextSitsOverTheSpeakerAndClosesItselfWhenAuto()
    {
        PlayerData.Instance.RegistToUser("PlayerName", "Taro");
        aoi.talk(1000001, 1f, false, true);
        TextWindow bubble = Bubbles().Single();
        Assert.Equal("こんにちは、Taroさん！", bubble.textMessage.text);
        // Bubble height follows its lines: one line gives 40 and three give 80, so 20 per line
        // plus 20.
        Assert.Equal(40, bubble.GetComponent<RectTransform>().sizeDelta.y);
        Vector3 speaker = GameScene.instance.mainCamera.WorldToViewportPoint(aoi.transform.GetChild(1).position);
        // The bubble sits over the speaker's second child. Its x is the canvas width, 550 × 16 / 9
        // or about 977.8, times the viewport x less the centre 0.5.
        Assert.Equal(550 * 16 / 9f * (speaker.x - 0.5f), bubble.transform.localPosition.x, 1);

        aoi.talk(1000003, 1f, false, true);
        Assert.Equal(60, Bubbles().Last().GetComponent<RectTransform>().sizeDelta.y);
        Bubbles().Last().SetMessage("アオイ", "1\n2\n3", 1f, aoi.conductor);
        Assert.Equal(80, Bubbles().Last().GetComponent<RectTransform>().sizeDelta.y);
        // An auto bubble with a 1 s duration ends itself within 1.2 s and resets Face. It also
        // frees the turn, so Apply for the first character's conductor succeeds.
        Scenes.Run(1.2f);
        Assert.True(Ended(Bubbles().Last()));
        Assert.Equal(0, face.GetInteger("Face"));
        Assert.True(TalkEventController.instance.Apply(GameScene.instance.characters[0].conductor, 0));
    }

    [Fact]
    public void ChoiceDialogHandsTheChosenValueToTheAnimators()
    {
        aoi.showDialog("どうする？", new Dictionary<string, string> { { "はい", "1" }, { "いいえ", "2" } });
        DialogBase dialog = Find<DialogBase>(PlayerScreenCanvas.instance);
        Text[] labels = dialog.GetComponentsInChildren<Text>();
        // The question comes first, then the options in their given order. Button 1 picks いいえ and
        // hands its value 2 to Choice.
        Assert.Equal(new[] { "どうする？", "はい", "いいえ" }, labels.Select(t => t.text));
        dialog.OnButtonClick(1);
        Assert.Equal(2, face.GetInteger("Choice"));
        Assert.True(dialog.GetComponent<Animator>().GetBool("isEnd"));
    }

    [Fact]
    public void NameInputIgnoresAnEmptyNameAndKeepsAGivenOne()
    {
        aoi.showNameInputDialog("名前は？");
        InputDialog dialog = Find<InputDialog>(PlayerScreenCanvas.instance);
        // Submitting with empty text stores nothing. The last Text child holds the typed name.
        dialog.Sumbit();
        Assert.False(PlayerData.Instance.user.ContainsKey("PlayerName"));
        dialog.GetComponentsInChildren<Text>().Last().text = "Taro";
        dialog.Sumbit();
        Assert.Equal("Taro", PlayerData.Instance.user["PlayerName"]);
        Assert.True(dialog.GetComponent<Animator>().GetBool("isEnd"));
    }

    [Fact]
    public void ScreenCanvasFitsTheScreenAndFollowsThePlayer()
    {
        // A 1600 by 900 screen keeps the 16:9 aspect, so the canvas width is still 550 × 16 / 9.
        // The size is set back right after the run so later tests see the default.
        Screen.width = 1600;
        Screen.height = 900;
        Player player = GameScene.instance.player;
        player.transform.localScale = new Vector3(2, 2, 2);
        player.transform.position = new Vector3(3, 0, 4);
        Scenes.Run(0.05f);
        Screen.width = 1920;
        Screen.height = 1080;

        PlayerScreenCanvas canvas = PlayerScreenCanvas.instance;
        Assert.Equal(550 * 16 / 9f, canvas.GetComponent<RectTransform>().sizeDelta.x, 2);
        // The canvas sits 0.01 beyond the player's canvas point along z and takes the player's
        // scale of 2.
        Assert.Equal(player.playerCanvasPosition.position.z + 0.01f, canvas.transform.position.z, 3);
        Assert.Equal(2, canvas.transform.localScale.x);
    }

    [Fact]
    public void ConductOnlyAndStateSetterHandValuesThroughTheConductor()
    {
        var prop = new GameObject("prop").AddComponent<Animator>();
        aoi.conductor.animators.Add(prop);
        // ConductOnly writes through the conductor to the prop Animator added to it, and the int
        // setter needs no paramtype. StateSetter with isConduct sets both the prop and the
        // character's own Animator.
        Behaviour<ConductOnly>(("paramName", "Open"), ("boolValue", true), ("paramtype", ConductOnly.ParamType.boolType)).OnStateEnter(face, default, 0);
        Behaviour<ConductOnly>(("paramName", "Step"), ("intValue", 3)).OnStateEnter(face, default, 0);
        Behaviour<StateSetter>(("paramName", "State"), ("intValue", 4), ("isConduct", true)).OnStateEnter(face, default, 0);
        Assert.True(prop.GetBool("Open"));
        Assert.Equal(3, prop.GetInteger("Step"));
        Assert.Equal(4, prop.GetInteger("State"));
        Assert.Equal(4, face.GetInteger("State"));
    }
}
