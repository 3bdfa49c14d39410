using System;
using System.Collections.Generic;
using EduUtils.Interface;
using EduUtils.Visual;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The host's part for each test: a new player, the project's statics as at launch, and helpers
/// that build a scene's objects as a Unity scene file would.
/// </summary>
public abstract class EngineTest
{
    protected readonly List<string> loaded = new List<string>();

    protected EngineTest()
    {
        Host.Reset();
        LoadHelper.pageNumber = -1;
        LoadHelper._leftImage = LoadHelper._rightImage = null;
        LoadHelper.selectedGameName = "";
        DrawManager.isEnabled = false;
        StarsScoreHelper.iGeter = new DefaultStarsScoreGeter();
        SceneManager.sceneLoaded += (scene, mode) => loaded.Add(scene.name);
    }

    /// <summary>Loads a scene whose objects the given action builds.</summary>
    protected static void Open(string scene, Action build)
    {
        SceneManager.sceneLoaded += (s, mode) => { if (s.name == scene) build(); };
        SceneManager.LoadScene(scene);
    }

    protected static GameObject Go(string name, GameObject parent = null, float x = 0, float y = 0)
    {
        var go = new GameObject(name);
        go.transform.parent = parent?.transform;
        go.transform.position = new Vector3(x, y);
        return go;
    }

    /// <summary>An ObjectSequence whose children have the given names.</summary>
    protected static ObjectSequence Sequence(string name, GameObject parent, params string[] children)
    {
        GameObject go = Go(name, parent);
        foreach (string child in children) Go(child, go);
        return go.AddComponent<ObjectSequence>();
    }

    protected static AudioClip Clip(string name, float length = 0.5f) => new AudioClip(name, length);

    /// <summary>A good-answer effect prefab that reports done after half a second.</summary>
    protected static ParticleSystemCleaner Effect()
    {
        var fx = Host.Prefab("fx").AddComponent<ParticleSystemCleaner>();
        fx.duration = 0.5f;
        return fx;
    }
}
