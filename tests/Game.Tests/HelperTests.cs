/*
 * Drives the game's small animator behaviours and helper components inside a town scene holding a
 * single character, whose Animator most checks read. Behaviours come from Behaviour<T> with name
 * and value pairs and are fired by calling OnStateEnter, OnStateUpdate or OnStateExit directly, so
 * each test decides when a state callback happens. Time moves through Scenes.Run or
 * EngineHost.Frame. Where a behaviour acts only inside its state, the test advances a frame and
 * then calls the update itself. Input comes from the Input stub's held axes and one-frame presses.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HelperTests : World
{
    readonly CharacterBase aoi;
    readonly Animator animator;

    public HelperTests()
    {
        // Single throws unless the town holds exactly one character, so every test here starts
        // from that character and its Animator.
        aoi = EnterTown().characters.Single();
        animator = aoi.GetComponent<Animator>();
    }

    /// <summary>
    /// Fires a behaviour's entry with the character's Animator unless another is given, a default
    /// state info and layer 0.
    /// </summary>
    void Enter(StateMachineBehaviour b, Animator target = null) => b.OnStateEnter(target ?? animator, default, 0);

    [Fact]
    public void ParameterSettersSetTheirValues()
    {
        Enter(Behaviour<BoolSetter>(("paramName", "Open"), ("value", true)));
        animator.SetBool("GoNext", true);
        Enter(Behaviour<GoNextEnd>());
        // Created directly rather than through Behaviour<T>. Entered twice on a count of 5 with
        // amount -2, it gives 5 - 2 - 2 = 1.
        var add = new IncrimentParam { paramName = "Count", amount = -2 };
        animator.SetInteger("Count", 5);
        Enter(add);
        Enter(add);
        Assert.True(animator.GetBool("Open"));
        Assert.False(animator.GetBool("GoNext"));
        Assert.Equal(1, animator.GetInteger("Count"));

        // Each ParamSetter parses its text param by its paramType. The one with no timing acts on
        // entry, OnStay waits for OnStateUpdate, and OnExit waits for OnStateExit.
        ParamSetter stay = Behaviour<ParamSetter>(("paramName", "Speed"), ("paramType", ParamSetter.ParamType.floatType), ("param", "1.5"), ("timing", ParamSetter.Timing.OnStay));
        // The bool text is "TRUE" in capitals and must still give true.
        ParamSetter exit = Behaviour<ParamSetter>(("paramName", "Done"), ("paramType", ParamSetter.ParamType.boolType), ("param", "TRUE"), ("timing", ParamSetter.Timing.OnExit));
        Enter(Behaviour<ParamSetter>(("paramName", "Step"), ("paramType", ParamSetter.ParamType.intType), ("param", "7")));
        Enter(stay);
        Enter(exit);
        Assert.Equal(7, animator.GetInteger("Step"));
        Assert.Equal(0, animator.GetFloat("Speed"));
        // The update runs under WithCommaDecimals and must still read "1.5" as 1.5.
        WithCommaDecimals(() => stay.OnStateUpdate(animator, default, 0));
        Assert.Equal(1.5f, animator.GetFloat("Speed"));
        Assert.False(animator.GetBool("Done"));
        exit.OnStateExit(animator, default, 0);
        Assert.True(animator.GetBool("Done"));

        // Ready sets IsReady only on leaving its state, not on entry.
        Ready ready = Behaviour<Ready>();
        Enter(ready);
        Assert.False(animator.GetBool("IsReady"));
        ready.OnStateExit(animator, default, 0);
        Assert.True(animator.GetBool("IsReady"));

        // Weights 0 and 3 leave 9 as the only possible pick, which makes the random result
        // checkable.
        Enter(Behaviour<RandomParam>(("paramName", "Pick"), ("paramList", new List<int> { 4, 9 }), ("weights", new List<int> { 0, 3 })));
        Assert.Equal(9, animator.GetInteger("Pick"));
        // With every weight 0, nothing is picked and the parameter keeps its default of 0.
        Enter(Behaviour<RandomParam>(("paramName", "None"), ("paramList", new List<int> { 4 }), ("weights", new List<int> { 0 })));
        Assert.Equal(0, animator.GetInteger("None"));

        // The Animator sits on a child named Arm, and SetParentState must write to the character's
        // Animator above it.
        Animator child = Scenes.Child(aoi.gameObject, "Arm").AddComponent<Animator>();
        Enter(Behaviour<SetParentState>(("paramName", "Wave"), ("intValue", 2)), child);
        Assert.Equal(2, animator.GetInteger("Wave"));
        // Here the parent has no Animator. The call carries no assertion and passes as long as it
        // does not throw.
        Enter(Behaviour<SetParentState>(("paramName", "Wave"), ("intValue", 3)), Scenes.Child(new GameObject("bare"), "c").AddComponent<Animator>());
    }

    [Fact]
    public void WaitForSecondSetsItsValueLaterThroughTheCharacterOrWithinItsState()
    {
        // With a 0.5 s wait, nothing has changed after 0.4 s. After another 0.2 s, 0.6 s in total,
        // the int is set without any call from the test.
        Enter(Behaviour<WaitForSecond>(("paramName", "Late"), ("paramType", WaitForSecond.ParamType.intType), ("param", "3"), ("duration", 0.5f)));
        Scenes.Run(0.4f);
        Assert.Equal(0, animator.GetInteger("Late"));
        Scenes.Run(0.2f);
        Assert.Equal(3, animator.GetInteger("Late"));
        // No duration is given, so the value is expected within one 0.05 s run, even under comma
        // decimals.
        Enter(Behaviour<WaitForSecond>(("paramName", "Rate"), ("paramType", WaitForSecond.ParamType.floatType), ("param", "0.25")));
        WithCommaDecimals(() => Scenes.Run(0.05f));
        Assert.Equal(0.25f, animator.GetFloat("Rate"));

        // With isOnlyThisState, the wait is counted only through OnStateUpdate, so the test calls
        // the update after each frame. No paramType is given, and "1" must set a bool.
        WaitForSecond inState = Behaviour<WaitForSecond>(("paramName", "Flag"), ("param", "1"), ("duration", 0.5f), ("isOnlyThisState", true));
        Enter(inState);
        EngineHost.Frame(0.4f);
        inState.OnStateUpdate(animator, default, 0);
        Assert.False(animator.GetBool("Flag"));
        EngineHost.Frame(0.2f);
        inState.OnStateUpdate(animator, default, 0);
        Assert.True(animator.GetBool("Flag"));

        // Without a duration, the first update already sets the float.
        WaitForSecond inStateFloat = Behaviour<WaitForSecond>(("paramName", "Pace"), ("paramType", WaitForSecond.ParamType.floatType), ("param", "0.75"), ("isOnlyThisState", true));
        Enter(inStateFloat);
        WithCommaDecimals(() => inStateFloat.OnStateUpdate(animator, default, 0));
        Assert.Equal(0.75f, animator.GetFloat("Pace"));
    }

    /// <summary>
    /// Private methods reached only by name. Each call records its argument, or "ping", so the
    /// order of calls can be checked.
    /// </summary>
    class Recorder : MonoBehaviour
    {
        public List<string> got = new List<string>();
        void Hit(string arg) => got.Add(arg);
        void Ping() => got.Add("ping");
    }

    [Fact]
    public void DestroySendMessageLockAndCallAtTheirTiming()
    {
        // EndWalk, sent by name, is expected to set GoNext on the character's Animator.
        Enter(Behaviour<SendMessage>(("Message", "EndWalk")));
        Assert.True(animator.GetBool("GoNext"));
        Enter(Behaviour<LockStateFromScript>());
        Assert.False(aoi.lockState);
        Enter(new LockStateFromScript { isLock = true });
        Assert.True(aoi.lockState);

        Recorder recorder = aoi.gameObject.AddComponent<Recorder>();
        aoi.gameObject.AddComponent<AnimationEventParser>();
        // Two calls joined by $ run through the AnimationEventParser added above, and only when
        // the state is left.
        Call onExit = Behaviour<Call>(("args", "Hit(3)$Ping()"), ("timing", Call.Timing.OnExit), ("callAnimationEvent", true));
        Enter(onExit);
        // The OnStay call is entered but never updated, so it must add nothing.
        Enter(Behaviour<Call>(("args", "Ping()"), ("timing", Call.Timing.OnStay), ("callAnimationEvent", true)));
        Assert.Empty(recorder.got);
        onExit.OnStateExit(animator, default, 0);
        // Hit receives its argument as the string "3", and the two calls run in written order.
        Assert.Equal(new[] { "3", "ping" }, recorder.got);
        // Without callAnimationEvent, objectHide(0) must still hide the character's first
        // OnOffObjects entry.
        Behaviour<Call>(("args", "objectHide(0)"), ("timing", Call.Timing.OnExit)).OnStateExit(animator, default, 0);
        Assert.False(aoi.OnOffObjects[0].activeSelf);

        Enter(Behaviour<DestroyOnEnd>());
        Scenes.Run(0.05f);
        // A destroyed object compares equal to null, so this shows DestroyOnEnd removed the
        // character within one short run.
        Assert.True(aoi == null);
    }

    [Fact]
    public void PlayerWalksAlongItsFacingAndJumpsOnlyFromTheGround()
    {
        Player player = GameScene.instance.player;
        Input.SetAxis("Vertical", 1);
        // Half a second at full Vertical input moves the player about 6 units along +z, roughly 12
        // a second, and keeps it on the ground.
        Scenes.Run(0.5f);
        Input.SetAxis("Vertical", 0);
        Assert.Equal(6, player.transform.position.z, 0);
        Assert.Equal(0, player.transform.position.y, 3);

        // After a 90 degree yaw, the same input moves it along +x while z stays at 6.
        player.transform.Rotate(new Vector3(0, 90, 0));
        Input.SetAxis("Vertical", 1);
        Scenes.Run(0.5f);
        Input.SetAxis("Vertical", 0);
        Assert.Equal(6, player.transform.position.x, 0);
        Assert.Equal(6, player.transform.position.z, 0);

        // The first press lifts the player above 1 within 0.3 s. The second press comes in mid-air
        // and must add no more than 0.2 in the next 0.05 s.
        Input.PressButton("Jump");
        Scenes.Run(0.3f);
        float height = player.transform.position.y;
        Assert.True(height > 1);
        Input.PressButton("Jump");
        Scenes.Run(0.05f);
        Assert.True(player.transform.position.y < height + 0.2f);
        Scenes.Run(2f);
        Assert.Equal(0, player.transform.position.y, 3);
    }

    [Fact]
    public void MouseLookClampsPitchTurnsTheBodyAndLocksTheCursor()
    {
        Player player = GameScene.instance.player;
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Input.SetAxis("Mouse Y", 10);
        Input.SetAxis("Mouse X", 3);
        // After a second of steady mouse input, pitch stops at 270 degrees, that is -90, and grows
        // no further. The body meanwhile turns to yaw 300, that is -60.
        Scenes.Run(1f);
        Input.SetAxis("Mouse Y", 0);
        Input.SetAxis("Mouse X", 0);
        Assert.Equal(270, player.mainCamera.transform.localRotation.eulerAngles.x, 1);
        Assert.Equal(300, player.transform.rotation.eulerAngles.y, 0);
    }

    [Fact]
    public void RotationCancellerTurnsAndShiftsItsTarget()
    {
        var gaze = new GameObject("gaze");
        var target = new GameObject("target");
        RotationCanceller canceller = new GameObject("canceller").AddComponent<RotationCanceller>();
        canceller.target = target.transform;
        canceller.gazeTarget = gaze.transform;
        // One frame runs before the gaze moves and two after. Position (1, 5, 2) must give (-1, 0,
        // -2), with height dropped, and yaw 30 must give 330, that is -30.
        EngineHost.Frame(0.01f);
        gaze.transform.rotation = Quaternion.Euler(0, 30, 0);
        gaze.transform.position = new Vector3(1, 5, 2);
        EngineHost.Frame(0.01f);
        EngineHost.Frame(0.01f);
        Assert.Equal(new Vector3(-1, 0, -2).ToString(), target.transform.position.ToString());
        Assert.Equal(330, target.transform.rotation.eulerAngles.y, 1);
    }

    [Fact]
    public void CursolConductorShowsOneControllerAtATime()
    {
        ChoicesController[] controllers = new[] { "a", "b", "c" }.Select(n =>
        {
            ChoicesController c = new GameObject(n).AddComponent<ChoicesController>();
            // Each controller uses its own object as its layer, so shown and hidden can be read
            // from activeSelf.
            c.layer = c.gameObject;
            return c;
        }).ToArray();
        // A short run lets the controllers start before the shared CursolConductor.Instance is
        // used.
        Scenes.Run(0.05f);
        CursolConductor conductor = CursolConductor.Instance;
        // Activating the middle one leaves only b active. hideAll hides all three, and show brings
        // back only the current one.
        conductor.activate(controllers[1]);
        Assert.Equal(new[] { false, true, false }, controllers.Select(c => c.gameObject.activeSelf));
        conductor.hideAll();
        Assert.DoesNotContain(controllers, c => c.gameObject.activeSelf);
        conductor.show();
        Assert.True(controllers[1].gameObject.activeSelf);

        // Destroying the current controller's object clears currentController after the next run.
        Object.Destroy(controllers[1].gameObject);
        Scenes.Run(0.05f);
        Assert.Null(conductor.currentController);
    }

    [Fact]
    public void ChoiceTargetsButtonAndHitTester()
    {
        ChoiceReceptor receptor = new GameObject("r").AddComponent<ChoiceReceptor>();
        receptor.Target = aoi.gameObject;
        receptor.MethodName = "EndWalk";
        receptor.OnChoice();
        Assert.True(animator.GetBool("GoNext"));
        ChoiceTargetList list = new GameObject("l").AddComponent<ChoiceTargetList>();
        // Called before any Target is set, and it must not throw.
        list.OnChoice();
        list.Target = aoi.gameObject;
        list.MethodName = "StartRandomWalk";
        list.OnChoice();
        Scenes.Run(0.05f);
        // StartRandomWalk shows up as State 2 after a short run.
        Assert.Equal(2, animator.GetInteger("State"));

        var log = new StringWriter();
        // Debug.Log writes to the console, so the console is captured to check ButtonTest's
        // message and then set back to standard output.
        System.Console.SetOut(log);
        new GameObject("b").AddComponent<ButtonTest>().OnClickButton();
        System.Console.SetOut(new StreamWriter(System.Console.OpenStandardOutput()) { AutoFlush = true });
        Assert.Contains("押されましたァ", log.ToString());

        RayCastHitTester tester = new GameObject("t").AddComponent<RayCastHitTester>();
        tester.img = tester.gameObject.AddComponent<Image>();
        // test turns the image red at once, and it is white again after one short run.
        tester.test();
        Assert.Equal(Color.red, tester.img.color);
        Scenes.Run(0.05f);
        Assert.Equal(Color.white, tester.img.color);
    }
}
