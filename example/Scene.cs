using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The scene that Unity would load, built in code, and the engine's part of running it: Awake to
/// every object, then Update each frame. The example and the tests both use it.
/// </summary>
public class Scene
{
    public readonly MainBackground sky;
    public readonly ObjectPool pool;
    public readonly NetReleaseDrawInEvents sailor;
    private readonly List<GameObject> objects = new List<GameObject>();

    public Scene()
    {
        var skyObject = Make("Sky", null);
        skyObject.AddComponent<SpriteRenderer>();
        sky = skyObject.AddComponent<MainBackground>();
        sky.BGMaterial = new Material();
        sky.dayColor = new Color(0.45f, 0.75f, 1f);
        sky.nightTopColor = new Color(0.02f, 0.02f, 0.1f);
        sky.nightBottomColor = new Color(0.1f, 0.1f, 0.3f);
        sky.centerOfWorld = Make("Center of world", skyObject).transform;
        sky.centerOfWorld.position = new Vector3(0, -2, 0);
        sky.sun = Sprite("Sun", skyObject);
        sky.moon = Sprite("Moon", skyObject);
        sky.sunriseSp = Sprite("Sunrise glow", skyObject);
        sky.sunsetSp = Sprite("Sunset glow", skyObject);
        var clouds = Make("Clouds", skyObject);
        for (var i = 1; i <= 3; i++) Sprite("Cloud " + i, clouds);
        sky.clouds = clouds.AddComponent<Clouds>();
        sky.starContainer = Make("Stars", skyObject);
        for (var i = 1; i <= 8; i++) Sprite("Star " + i, sky.starContainer).gameObject.AddComponent<Star>();

        pool = Make("Object pool", null).AddComponent<ObjectPool>();
        // Unity's serializer fills the private pools list from the scene file.
        var fish = new ObjectPool.Pool { name = "Fish", size = 3, prefab = new GameObject("Fish") };
        typeof(ObjectPool).GetField("pools", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(pool, new List<ObjectPool.Pool> { fish });

        sailor = Make("Sailor", null).AddComponent<NetReleaseDrawInEvents>();
    }

    /// <summary>The time of day where the sun stands, in minutes from midnight.</summary>
    public float SunMinute()
    {
        var d = sky.sun.transform.position - sky.centerOfWorld.position;
        return (float)((Math.Atan2(-d.x, -d.y) * 180 / Math.PI / 0.25 + 1440) % 1440);
    }

    public void Awake()
    {
        Send("Awake");
    }

    public void Frame(float deltaTime)
    {
        Time.deltaTime = deltaTime;
        Send("Update");
    }

    private void Send(string message)
    {
        foreach (var obj in objects) obj.SendMessage(message);
    }

    private GameObject Make(string name, GameObject parent)
    {
        var obj = new GameObject(name);
        obj.transform.SetParent(parent?.transform);
        objects.Add(obj);
        return obj;
    }

    private SpriteRenderer Sprite(string name, GameObject parent)
    {
        return Make(name, parent).AddComponent<SpriteRenderer>();
    }
}
