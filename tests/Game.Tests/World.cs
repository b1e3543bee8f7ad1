using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The stand-in is one world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts a new world: the title scene as the example builds it, and an empty save folder.</summary>
public abstract class World : IDisposable
{
    protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "town-game-tests", Guid.NewGuid().ToString());
    protected readonly TitleScene title;

    protected World()
    {
        NewPlayerData();
        UnityEngine.Random.InitState(7);
        title = Scenes.Start(dataPath);
        Scenes.Run(0.1f);
    }

    /// <summary>Changes to the Town scene, as a load does, and runs its first frames.</summary>
    protected GameScene EnterTown()
    {
        SceneRoot.Instance.SceneChange(104201, false);
        Scenes.Run(0.1f);
        return GameScene.instance;
    }

    /// <summary>A townsperson with random looks (mobID 0), in the game scene.</summary>
    protected static MobCharacters AddMob(Vector3 position)
    {
        MobCharacters mob = Scenes.BuildCharacter<MobCharacters>(GameScene.instance.transform, "mob", position);
        var hair = Scenes.Child(mob.gameObject, "Hair").AddComponent<SkinnedMeshRenderer>();
        Scenes.Set(mob, "hairs", new System.Collections.Generic.List<SkinnedMeshRenderer> { hair });
        Scenes.Set(mob, "body", Scenes.Child(mob.gameObject, "Body").AddComponent<SkinnedMeshRenderer>());
        Scenes.Set(mob, "obakaColors", new System.Collections.Generic.List<int>());
        Scenes.Set(mob, "kasikoiColors", new System.Collections.Generic.List<int>());
        Scenes.Set(mob, "nearDistance", 10f);
        Scenes.Set(mob, "moveSpeed", 2f);
        Scenes.Set(mob, "myCharacterController", mob.gameObject.AddComponent<MyCharacterController>());
        return mob;
    }

    /// <summary>A mouse press, then its release a frame later.</summary>
    protected static void Click()
    {
        Input.PressMouse(0);
        EngineHost.Frame(1 / 60f);
        Input.ReleaseMouse(0);
        EngineHost.Frame(1 / 60f);
    }

    /// <summary>Runs act where a comma is the decimal separator, as on a German system.</summary>
    protected static void WithCommaDecimals(Action act)
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try { act(); } finally { CultureInfo.CurrentCulture = culture; }
    }

    /// <summary>Presses Esc in the game scene and returns the menu it opened.</summary>
    protected static Menu OpenMenu()
    {
        Input.PressKey(KeyCode.Escape);
        Scenes.Run(0.1f);
        return Find<Menu>(GameScene.instance.player.canvas);
    }

    /// <summary>The sound effects played so far, by name.</summary>
    protected static string[] Sounds() => AudioManager.Instance.SEObj.oneShots.Select(c => c.name).ToArray();

    protected static object Field(object target, string name) => Scenes.Field(target, name).GetValue(target);

    /// <summary>Forgets the game's data, as a new run of the game would: it is read again from the save file.</summary>
    protected static void NewPlayerData() => typeof(PlayerData).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

    protected static T Find<T>(Component root) => root.GetComponentsInChildren<T>(true).Single();

    protected static T Behaviour<T>(params (string field, object value)[] fields) where T : StateMachineBehaviour, new()
    {
        T b = ScriptableObject.CreateInstance<T>();
        foreach ((string field, object value) in fields) Scenes.Set(b, field, value);
        return b;
    }

    public void Dispose()
    {
        if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
    }
}
