using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test plays the scene as example/ builds it, with its own PlayerPrefs file, and reads what
/// the game printed.
/// </summary>
public abstract class SceneTest : IDisposable {
    readonly string prefs = Path.GetTempFileName();
    protected readonly StringWriter printed = new StringWriter();
    protected Scene scene;

    protected SceneTest() {
        PlayerPrefs.file = prefs;
        Console.SetOut(printed);
        Launch();
    }

    public void Dispose() {
        File.Delete(prefs);
    }

    /// <summary>
    /// Starts the program anew, as far as the first frame.
    /// </summary>
    protected void Launch() {
        scene = new Scene();
        scene.Frames(1);
    }

    protected void Run(params string[] commands) {
        foreach (string command in commands)
            scene.Run(command);
    }

    protected void Until(Func<bool> done) {
        for (int frame = 0; frame < 1000 && !done(); frame++)
            scene.Frames(1);
        Assert.True(done());
    }

    protected GameManager game => scene.game;

    protected static GameObject[] objects => GameObject.FindGameObjectsWithTag("object");

    protected static ObjectScript shape => objects.Last(o => o.GetComponent<ObjectScript>()).GetComponent<ObjectScript>();

    protected static float top(ObjectScript shape) => shape.transform.Find("toppoint").position.y;
}
