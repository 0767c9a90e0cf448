// Stand-in for Unity's UnityEngine.SceneManagement: a scene is a builder function registered by the host program.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement;

public struct Scene
{
    public string name { get; internal set; }
}

public static class SceneManager
{
    internal static readonly Dictionary<string, Action> builders = new();

    // Host API (not Unity): the program registers the function that builds each scene.
    public static void RegisterBuilder(string sceneName, Action builder)
        => builders[sceneName] = builder;

    // Completes at the end of the current frame, or at the start of the next one when called between frames.
    public static void LoadScene(string sceneName)
    {
        if (builders.ContainsKey(sceneName)) World.pendingLoad = sceneName;
        else Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been registered.");
    }
    public static Scene GetActiveScene() => new Scene { name = World.activeScene };
}
