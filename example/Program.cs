/*
 * Runs the example scene by hand. It registers a printing listener for each of the five event
 * types, wakes every object and steps one real-clock frame. It then steps a whole debug day,
 * prints the object pool's answers, and fires the sailor's animation events. PrintSky and Take are
 * local functions that read scene, sky and copies, so those variables must be assigned before
 * either is first called.
 */
using System;
using System.Collections.Generic;
using Events;
using UnityEngine;

// The start: builds the scene, does the engine's part and prints what the scripts do.
var scene = new Scene();
var sky = scene.sky;
foreach (var type in new[] { DaylightEvent.TYPE, NightEvent.TYPE, SailorReleaseHandContractionEvent.TYPE, DiveEvent.TYPE, ThrowFishesEvent.TYPE })
{
    GameEvents.AddEventListener(type, e => Console.WriteLine($"    event heard: {e.type} (a {e.GetType().Name})"));
}

scene.Awake();
Console.WriteLine("One frame on the real clock:");
scene.Frame(0.02f);
PrintSky();

Console.WriteLine($"\nDebug clock on, {sky.debugTimeSpeed} minutes a second, one minute a frame, through a whole day:");
sky.debug = true;
var lastHour = -1;
for (var frame = 0; frame < 1440; frame++)
{
    // Each frame lasts 1/debugTimeSpeed seconds, so at the printed debugTimeSpeed minutes a second
    // the sun moves one minute, and 1440 frames make a day.
    scene.Frame(1 / sky.debugTimeSpeed);
    var hour = (int)(scene.SunMinute() / 60);
    // The hour is truncated, so minute 125.7 gives hour 2, and a line is printed only when the
    // hour changes: about one line an hour.
    if (hour != lastHour)
    {
        lastHour = hour;
        PrintSky();
    }
}

Console.WriteLine("\nObject pool \"Fish\" of size 3, four taken:");
var copies = new List<GameObject>();
for (var i = 1; i <= 4; i++) Take(ObjectPool.Instance.Instantiate("Fish", new Vector3(i, 0, 0)));
Console.WriteLine("  copy 2 freed, then one more taken:");
copies[1].SetActive(false);
Take(ObjectPool.Instance.Instantiate("Fish", new Vector3(9, 9, 0), Quaternion.Euler(0, 0, 45)));
Console.WriteLine("  a pool that does not exist, \"Shark\":");
Console.WriteLine("  got " + (ObjectPool.Instance.Instantiate("Shark") == null ? "null" : "an object"));

Console.WriteLine("\nThe sailor's animation events:");
foreach (var name in new[] { "PauseNetRelease", "Dive", "ThrowFish" })
{
    Console.WriteLine("  " + name);
    scene.sailor.gameObject.SendMessage(name);
}

void PrintSky()
{
    var minute = (int)scene.SunMinute();
    var material = sky.BGMaterial;
    var showing = 0;
    var stars = sky.starContainer.GetComponentsInChildren<Star>();
    foreach (var star in stars) if (star.IsShowing) showing++;
    Console.WriteLine($"  {minute / 60:00}:{minute % 60:00}  sky {material.GetColor("_Color")} to {material.GetColor("_Color2")}"
        + $"  sun {sky.sun.transform.position} alpha {sky.sun.color.a:0.00}  moon {sky.moon.transform.position} alpha {sky.moon.color.a:0.00}"
        + $"  glows {sky.sunriseSp.color.a:0.00}/{sky.sunsetSp.color.a:0.00}  clouds {sky.clouds.Alpha:0.00}  stars {showing}/{stars.Length}");
}

void Take(GameObject fish)
{
    // A copy that the pool hands back again keeps its first number, so the freed copy taken again
    // prints as copy 2.
    if (!copies.Contains(fish)) copies.Add(fish);
    var parent = fish.transform.parent == null ? "no parent" : fish.transform.parent.gameObject.name;
    Console.WriteLine($"  copy {copies.IndexOf(fish) + 1} at {fish.transform.position}, active {fish.activeInHierarchy}, under {parent}");
}
