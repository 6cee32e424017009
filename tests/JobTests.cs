/*
 * Checks the scripts through a fresh Scene per test, woken in the constructor, with frames stepped
 * by hand. The day tests run the debug clock from a half-minute offset and check the sky minute by
 * minute. The pool tests take and free copies. The event tests send animation messages and record
 * what their own listeners hear, since listeners from earlier tests stay registered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Events;
using UnityEngine;
using Xunit;

// One test for each thing the scripts do, then the rules that these rest on, each through the
// example's scene. The tests share the engine's static state (the pool's Instance, the event
// listeners, Time), so they stay in this one class.
public class JobTests
{
    private readonly Scene scene = new Scene();

    public JobTests()
    {
        // Each test loads a scene of its own, and the last one's pool goes with the last scene.
        ObjectPool.Instance = null;
        // The field initializer has already built the scene, so Instance is cleared after
        // construction but before this scene's Awake; PoolHandsOutPlacedCopies relies on this to
        // find scene.pool as Instance.
        scene.Awake();
    }

    // Turns the debug clock on at half past the next whole minute, so that no frame falls on a
    // minute's edge, and lets a whole day pass, so that every period has begun once.
    private void StartDebugClock()
    {
        scene.sky.debug = true;
        scene.Frame(0);
        var minute = scene.SunMinute();
        // If the sun stands at minute 100.3, this frame covers 101 + 1.5 - 100.3 = 1.2 minutes,
        // divided by debugTimeSpeed to give seconds, leaving the sun at 101.5.
        scene.Frame((float)(Math.Floor(minute) + 1.5 - minute) / scene.sky.debugTimeSpeed);
        RunDay(_ => { });
    }

    // One day, a minute a frame, calling check with the whole minute where the sun stands.
    private void RunDay(Action<int> check)
    {
        for (var frame = 0; frame < 1440; frame++)
        {
            scene.Frame(1 / scene.sky.debugTimeSpeed);
            // With the sun at a half minute each frame, the truncating cast gives a steady whole
            // minute, which float error cannot tip across an edge.
            check((int)scene.SunMinute());
        }
    }

    private static float Length(Vector3 v) => (float)Math.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z);

    [Fact]
    public void SkyFollowsTheDay()
    {
        var sky = scene.sky;
        var stars = sky.starContainer.GetComponentsInChildren<Star>();
        Color Bottom() => sky.BGMaterial.GetColor("_Color");
        Color Top() => sky.BGMaterial.GetColor("_Color2");
        StartDebugClock();
        var showing = stars.Count(star => star.IsShowing);
        RunDay(minute =>
        {
            var center = sky.centerOfWorld.position;
            // The sun stays rotationRadius from the center, checked to three decimal places.
            Assert.Equal(sky.rotationRadius, Length(sky.sun.transform.position - center), 3);
            // The sun and moon sum to twice the center only when the moon stands exactly opposite
            // the sun.
            Assert.Equal(0, Length(sky.sun.transform.position + sky.moon.transform.position - center - center), 3);
            var before = showing;
            showing = stars.Count(star => star.IsShowing);
            // During sunrise each minute hides one more star until none show; at sunset each
            // minute shows one more until all 8 do, and 30 minutes are enough for either.
            if (minute > 330 && minute < 360) Assert.Equal(Math.Max(before - 1, 0), showing);
            if (minute > 1080 && minute <= 1110) Assert.Equal(Math.Min(before + 1, stars.Length), showing);
            if (minute == 345)
            {
                // Minute 345 is halfway through 330 to 360, so the bottom colour is halfway from
                // night to day, and the sunrise glow and the clouds are at half alpha.
                Assert.Equal(Color.Lerp(sky.nightBottomColor, sky.dayColor, 0.5f), Bottom());
                Assert.Equal(0.5f, sky.sunriseSp.color.a, 3);
                Assert.Equal(0.5f, sky.clouds.Alpha, 3);
            }
            if (minute > 400 && minute < 1040)
            {
                Assert.Equal(sky.dayColor, Bottom());
                Assert.Equal(sky.dayColor, Top());
                Assert.Equal(0, sky.moon.color.a);
                Assert.True(sky.sun.color.a > 0.9f && sky.clouds.Alpha > 0.9f);
                Assert.Equal(0, showing);
            }
            if (minute == 1065)
            {
                Assert.Equal(0.5f, sky.sunsetSp.color.a, 3);
                Assert.Equal(0.5f, sky.sun.color.a, 3);
            }
            if (minute < 320 || minute > 1120)
            {
                Assert.Equal(sky.nightBottomColor, Bottom());
                Assert.Equal(sky.nightTopColor, Top());
                // A tuple compares three alphas in one assertion: the sun hidden, the moon full
                // and the sunset glow gone.
                Assert.Equal((0f, 1f, 0f), (sky.sun.color.a, sky.moon.color.a, sky.sunsetSp.color.a));
                Assert.Equal(stars.Length, showing);
            }
        });
    }

    [Fact]
    public void DaylightAndNightAreAnnounced()
    {
        StartDebugClock();
        var heard = new List<(int, string)>();
        // Added after the warm-up day, so only announcements from the day run below are recorded.
        GameEvents.AddEventListener(DaylightEvent.TYPE, e => heard.Add(((int)scene.SunMinute(), e.type)));
        GameEvents.AddEventListener(NightEvent.TYPE, e => heard.Add(((int)scene.SunMinute(), e.type)));
        RunDay(_ => { });
        // Sorting by minute, then type, makes the check independent of the order in which the two
        // listeners are called.
        heard.Sort();
        Assert.Equal(new[] { (360, DaylightEvent.TYPE), (390, DaylightEvent.TYPE), (1080, NightEvent.TYPE), (1111, NightEvent.TYPE) }, heard);
    }

    [Fact]
    public void PoolHandsOutPlacedCopies()
    {
        var fish = ObjectPool.Instance.Instantiate("Fish", new Vector3(1, 2, 3), Quaternion.Euler(0, 0, 90));
        Assert.Same(scene.pool, ObjectPool.Instance);
        Assert.True(fish.activeInHierarchy);
        // The copy sits under the pool's holder object for its name, not at the scene root where
        // the stub's Instantiate puts it.
        Assert.Equal("Pool [Fish]", fish.transform.parent.gameObject.name);
        Assert.Equal(new Vector3(1, 2, 3), fish.transform.position);
        Assert.Equal(Quaternion.Euler(0, 0, 90), fish.transform.rotation);
        var second = ObjectPool.Instance.Instantiate("Fish", false);
        Assert.NotSame(fish, second);
        Assert.False(second.activeInHierarchy);
    }

    [Fact]
    public void NetReleaseAnimationEventsAreDispatched()
    {
        var types = new[] { SailorReleaseHandContractionEvent.TYPE, DiveEvent.TYPE, ThrowFishesEvent.TYPE };
        var heard = new List<string>();
        foreach (var type in types) GameEvents.AddEventListener(type, e => heard.Add(e.type));
        foreach (var name in new[] { "PauseNetRelease", "Dive", "ThrowFish" }) scene.sailor.gameObject.SendMessage(name);
        Assert.Equal(types, heard);
    }

    [Fact]
    public void PoolHandsOutFreedCopiesAgainGrowsWhenFullAndRefusesUnknownNames()
    {
        var pool = ObjectPool.Instance;
        var first = pool.Instantiate("Fish");
        first.SetActive(false);
        // A freed copy is handed back before any other. Three copies then fill the pool of size 3,
        // so the fourth request is a new active object, and once freed it is reused in turn.
        Assert.Same(first, pool.Instantiate("Fish"));
        var taken = new[] { first, pool.Instantiate("Fish"), pool.Instantiate("Fish") };
        var grown = pool.Instantiate("Fish");
        Assert.DoesNotContain(grown, taken);
        Assert.True(grown.activeInHierarchy);
        grown.SetActive(false);
        Assert.Same(grown, pool.Instantiate("Fish"));
        Assert.Null(pool.Instantiate("Shark"));
    }

    [Fact]
    public void ASecondPoolDestroysItsOwnGameObject()
    {
        var second = new Scene();
        second.Awake();
        // The implicit bool is false because the second pool's object was marked destroyed.
        Assert.False(second.pool.gameObject);
        Assert.True(scene.pool.gameObject);
        Assert.Same(scene.pool, ObjectPool.Instance);
    }

    [Fact]
    public void ListenersHearOnlyEventsOfTheirOwnType()
    {
        var heard = new List<BaseEvent>();
        GameEvents.AddEventListener(DiveEvent.TYPE, heard.Add);
        foreach (var name in new[] { "PauseNetRelease", "Dive", "ThrowFish" }) scene.sailor.gameObject.SendMessage(name);
        // Assert.Single fails unless exactly one event arrived, and returns that event for the
        // type check.
        Assert.Equal(DiveEvent.TYPE, Assert.Single(heard).type);
    }

    [Fact]
    public void WithoutDebugTheSunStandsAtTheRealTimeOfDay()
    {
        scene.Frame(0.02f);
        // The gap wraps around midnight: a sun at 1439.95 against a clock at 0.02 gives 1439.93,
        // and 1440 minus that is 0.07.
        var gap = Math.Abs(scene.SunMinute() - DateTime.Now.TimeOfDay.TotalMinutes);
        Assert.True(Math.Min(gap, 1440 - gap) < 0.1, $"the sun stands at minute {scene.SunMinute()}");
    }
}
