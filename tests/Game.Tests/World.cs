using System;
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
        typeof(PlayerData).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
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

    /// <summary>Presses Esc in the game scene and returns the menu it opened.</summary>
    protected static Menu OpenMenu()
    {
        Input.PressKey(KeyCode.Escape);
        Scenes.Run(0.1f);
        return Find<Menu>(GameScene.instance.player.canvas);
    }

    /// <summary>The sound effects played so far, by name.</summary>
    protected static string[] Sounds() => AudioManager.Instance.SEObj.oneShots.Select(c => c.name).ToArray();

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
