/*
 * Drives a day and night sky from the time of day: each frame the sun is placed on a circle around
 * centerOfWorld according to the minute since midnight, and the moon is placed at the opposite
 * point. The rest of Update runs only when the whole minute changes. It then sorts that minute
 * into one of six periods. On the first minute of a new period an Enter handler does one-off
 * setup, such as building shuffled star queues, dispatching day or night events and snapping the
 * colours. On later minutes a Stay handler blends the sky colours, sprite alpha, sizes and cloud
 * alpha by the fraction of the transition that has passed. The current period, the last minute
 * seen and the star queues are state shared across frames.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class MainBackground : MonoBehaviour
{
    [Header("天空背景")]
    public Material BGMaterial;
    public Color dayColor;
    public Color nightTopColor;
    public Color nightBottomColor;

    [Header("太阳月亮")]
    [Tooltip("旋转中心")]
    public Transform centerOfWorld;
    public SpriteRenderer sun;
    public SpriteRenderer moon;
    public SpriteRenderer sunriseSp;
    public SpriteRenderer sunsetSp;
    public Clouds clouds;
    public GameObject starContainer;
    
    [Header("调试")]
    public bool debug;

    /// <summary>
    /// Both values are minutes since midnight, which is the unit that period() and the Stay
    /// handlers compare against.
    /// </summary>
    private static int SIX_HOUR = 6 * 60;
    private static int EIGHTEEN_HOUR = 18 * 60;

    public float rotationRadius = 5f;

    /// <summary>
    /// The sun's direction at minute 0, before sunDir rotates it.
    /// </summary>
    private Vector3 zeroSun = Vector3.down;

    private Star[] stars;

    private SpriteRenderer sp;

    /// <summary>
    /// Stars waiting to be shown at dusk or hidden at dawn, one per minute. They stay null until
    /// the matching Enter handler builds them.
    /// </summary>
    private Queue<Star> showSQ;
    private Queue<Star> hideSQ;
    
    private void Awake()
    {
        sunriseSp.DOFade(0, 0);
        sunsetSp.DOFade(0, 0);
        sp = GetComponent<SpriteRenderer>();
        sp.material = BGMaterial;
        stars = starContainer.GetComponentsInChildren<Star>();
        // Seeding with the current time makes the debug clock start from real time. It also means
        // the first Update falls in the same whole minute, so no period logic runs until the
        // minute ticks over.
        lastMinuteFromZero = (float) DateTime.Now.TimeOfDay.TotalMinutes;
    }

    /// <summary>
    /// Rotates -0.25 degrees per minute, so one full turn takes 1440 minutes. For example, minute
    /// 720 rotates by -180 degrees, turning the downward start vector straight up.
    /// </summary>
    private Vector3 sunDir(float minute)
    {
        return Quaternion.Euler(0, 0, -0.25f * minute) * zeroSun;
    }

    private float minuteFromMidnight()
    {
        if (debug)
        {
            // In debug mode the clock advances by debugTimeSpeed minutes per real second from the
            // last stored value and wraps at 1440, the number of minutes in a day.
            return (lastMinuteFromZero +  debugTimeSpeed * Time.deltaTime) % 1440;
        }
        else
        {
            return (float) DateTime.Now.TimeOfDay.TotalMinutes;
        }
    }

    private enum TimePeriod
    {
        NightToSunrise,
        SunriseToDaylight,
        Daylight,
        DaylightToSunset,
        SunsetToNight,
        Night
    }
    
    private TimePeriod _timePeriod;

    private float lastMinuteFromZero = -1;
    public float debugTimeSpeed = 2.0f;

    void Update()
    {
        var minuteFromMidnight = this.minuteFromMidnight();
        
        // Rotate Sun & Moon
        sun.transform.position = centerOfWorld.position + sunDir(minuteFromMidnight) * rotationRadius;
        // Reflects the sun through the centre (2·centre − sun), so the moon is always
        // diametrically opposite.
        moon.transform.position = centerOfWorld.position + centerOfWorld.position - sun.transform.position;

        var currentMinute = (int) minuteFromMidnight;
        // Sub-minute frames only store the fractional time and leave, so the period logic below
        // runs once per whole-minute change.
        if ((int)lastMinuteFromZero == currentMinute)
        {
            lastMinuteFromZero = minuteFromMidnight;
            return;
        }
        
        var newPeriod = period(currentMinute);
        // On the minute a period begins, only its Enter handler runs; the Stay handlers handle the
        // following minutes. _timePeriod starts at the enum's first value, so a start inside
        // NightToSunrise skips that Enter handler.
        if (newPeriod != _timePeriod)
        {
            switch (newPeriod)
            {
                case TimePeriod.NightToSunrise:
                    OnEnterNightToSunrise();
                    break;
                case TimePeriod.SunriseToDaylight:
                    OnEnterSunriseToDaylight();
                    break;
                case TimePeriod.Daylight:
                    OnEnterDaylight();
                    break;
                case TimePeriod.DaylightToSunset:
                    OnEnterDaylightToSunset();
                    break;
                case TimePeriod.SunsetToNight:
                    OnEnterSunsetToNight();
                    break;
                case TimePeriod.Night:
                    OnEnterNight();
                    break;
            }
        }
        else
        {
            switch (newPeriod)
            {
                case TimePeriod.NightToSunrise:
                    OnStayNightToSunrise(currentMinute);
                    break;
                case TimePeriod.SunriseToDaylight:
                    OnStaySunriseToDaylight(currentMinute);
                    break;
                case TimePeriod.Daylight:
                    OnStayDaylight(currentMinute);
                    break;
                case TimePeriod.DaylightToSunset:
                    OnStayDaylightToSunset(currentMinute);
                    break;
                case TimePeriod.SunsetToNight:
                    OnStaySunsetToNight(currentMinute);
                    break;
                case TimePeriod.Night:
                    OnStayNight(currentMinute);
                    break;
            }
        }

        _timePeriod = newPeriod;

        lastMinuteFromZero = minuteFromMidnight;
    }

    /// <summary>
    /// Length of each of the four transitions around 6:00 and 18:00. The Stay handlers divide by
    /// it, and period() assumes it is well under six hours.
    /// </summary>
    public int transitionDurationInMinute = 30;

    #region Enter

    /// <summary>
    /// Copies the stars, calls Shuffle on the copy and queues it, so the order in which stars
    /// vanish varies at each dawn.
    /// </summary>
    private void OnEnterNightToSunrise()
    {
        var starList = new List<Star>(stars);
        starList.Shuffle();
        hideSQ = new Queue<Star>(starList);
    }

    private void OnEnterSunriseToDaylight()
    {
        Events.GameEvents.DispatchEvent(new Events.DaylightEvent(Events.DaylightEvent.TYPE));
    }

    private void OnEnterDaylight()
    {
        Events.GameEvents.DispatchEvent(new Events.DaylightEvent(Events.DaylightEvent.TYPE));
        // Snaps the clouds fully visible, since the dawn blend stops short of alpha 1.
        if (!Mathf.Approximately(clouds.Alpha, 1f))
        {
            clouds.Alpha = 1;
        }

        moon.DOFade(0, 0);
        BGMaterial.SetColor("_Color2", dayColor);
        BGMaterial.SetColor("_Color", dayColor);
    }

    private void OnEnterDaylightToSunset()
    {
        sunsetSp.DOFade(0, 0);
    }

    /// <summary>
    /// Same as the dawn queue, but the stars are shown one per minute during dusk, and the night
    /// event is dispatched here as well as when Night begins.
    /// </summary>
    private void OnEnterSunsetToNight()
    {
        var starList = new List<Star>(stars);
        starList.Shuffle();
        showSQ = new Queue<Star>(starList);
        Events.GameEvents.DispatchEvent(new Events.NightEvent(Events.NightEvent.TYPE));
    }

    /// <summary>
    /// Shows any star the dusk queue did not reach, because only one star is dequeued per
    /// transition minute.
    /// </summary>
    private void OnEnterNight()
    {
        for (var i = 0; i < stars.Length; i++)
        {
            var star = stars[i];
            if(!star.IsShowing) star.Show();
        }

        this.sun.DOFade(0, 0);
        BGMaterial.SetColor("_Color2", nightTopColor);
        BGMaterial.SetColor("_Color", nightBottomColor);
        Events.GameEvents.DispatchEvent(new Events.NightEvent(Events.NightEvent.TYPE));
    }

    #endregion

    #region Stay

    private void OnStayNightToSunrise(int minuteFromMidnight)
    {
        // t is the fraction of dawn elapsed. With a 30-minute transition, minute 345 gives (345 −
        // 330) / 30 = 0.5.
        var t = (minuteFromMidnight - (SIX_HOUR - transitionDurationInMinute)) / (float)transitionDurationInMinute;
        sunriseSp.DOFade(t, 0);
        
        BGMaterial.SetColor("_Color", Color.Lerp(nightBottomColor, dayColor, t));
        BGMaterial.SetColor("_Color2", Color.Lerp(nightTopColor, dayColor, t));
        // The moon shrinks as it fades, but never below half size.
        moon.transform.localScale = Vector3.one * Mathf.Max(0.5f, 1 - t);
        moon.DOFade(1 - t, 0);
        clouds.Alpha = t;
        // The null check covers the case where this period was never entered through
        // OnEnterNightToSunrise.
        if (hideSQ != null && hideSQ.Count > 0) hideSQ.Dequeue().Hide();
    }

    private void OnStaySunriseToDaylight(int minuteFromMidnight)
    {
        // t is measured from 6:00. For example, minute 375 gives 0.5, halfway through the sun's
        // fade-in.
        var t = (minuteFromMidnight - SIX_HOUR) / (float)transitionDurationInMinute;
        sunriseSp.DOFade(1 - t, 0);
        BGMaterial.SetColor("_Color2", dayColor);
        BGMaterial.SetColor("_Color", dayColor);
        sun.transform.localScale = Vector3.one * Mathf.Max(0.5f, t);
        sun.DOFade(t, 0);
    }

    private void OnStayDaylight(int minuteFromMidnight)
    {
        return;
    }

    private void OnStayDaylightToSunset(int minuteFromMidnight)
    {
        // t is measured from 17:30 when the transition is 30 minutes. For example, minute 1065
        // gives 0.5, so the sunset glow is half visible and the clouds are half faded.
        var t = (minuteFromMidnight - (EIGHTEEN_HOUR - transitionDurationInMinute)) / (float)transitionDurationInMinute;
        sunsetSp.DOFade(t, 0);
        clouds.Alpha = 1 - t;
        BGMaterial.SetColor("_Color2", dayColor);
        BGMaterial.SetColor("_Color", dayColor);
        sun.transform.localScale = Vector3.one * Mathf.Max(0.5f, 1 - t);
        sun.DOFade(1 - t, 0);
    }

    private void OnStaySunsetToNight(int minuteFromMidnight)
    {
        // t counts from 18:00 and reaches exactly 1 at minute 1110, because period() still
        // classifies that minute as SunsetToNight.
        var t = (minuteFromMidnight - EIGHTEEN_HOUR) / (float)transitionDurationInMinute;
        sunsetSp.DOFade(1 - t, 0);
        
        BGMaterial.SetColor("_Color2", Color.Lerp(dayColor, nightTopColor, t));
        BGMaterial.SetColor("_Color", Color.Lerp(dayColor, nightBottomColor, t));
        moon.transform.localScale = Vector3.one * Mathf.Max(0.5f, t);
        moon.DOFade(t, 0);
        if (showSQ != null && showSQ.Count > 0) showSQ.Dequeue().Show();
    }

    private void OnStayNight(int minuteFromMidnight)
    {
        return;
    }

    #endregion

    private TimePeriod period(int minutesFromZero)
    {
        TimePeriod timePeriod;
        // With a 30-minute transition the ranges are: Night below 330 or above 1110,
        // NightToSunrise 330–359, SunriseToDaylight 360–389, Daylight 390–1049, DaylightToSunset
        // 1050–1079 and SunsetToNight 1080–1110.
        if (minutesFromZero < SIX_HOUR - transitionDurationInMinute ||
            minutesFromZero > EIGHTEEN_HOUR + transitionDurationInMinute)
        {
            timePeriod = TimePeriod.Night;
        }
        else if (minutesFromZero < SIX_HOUR)
        {
            timePeriod = TimePeriod.NightToSunrise;
        }
        else if (minutesFromZero < SIX_HOUR + transitionDurationInMinute)
        {
            timePeriod = TimePeriod.SunriseToDaylight;
        }
        else if (minutesFromZero < EIGHTEEN_HOUR - transitionDurationInMinute)
        {
            timePeriod = TimePeriod.Daylight;
        }
        else if (minutesFromZero < EIGHTEEN_HOUR)
        {
            timePeriod = TimePeriod.DaylightToSunset;
        }
        else
        {
            timePeriod = TimePeriod.SunsetToNight;
        }

        return timePeriod;
    }

    private bool Among(float x, float a, float b)
    {
        return x > a && x < b;
    }
}
