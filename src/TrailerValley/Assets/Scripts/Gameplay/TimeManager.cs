/*
 * Runs an in-game clock off wall-clock seconds and drives the sun angle, light intensity, skybox
 * blend and fog from GameData's hour and minute. InitSun has to run first: it places the sun,
 * picks the current fog period and sets the flag that lets FixedUpdate advance time and Update
 * rotate the sun. Each passing real second adds game minutes, after which SetSun starts a
 * one-second turn toward the new angle and SetFog blends fog within the current period, moving on
 * to the next period when it ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class TimeManager : MonoBehaviour {

	public static TimeManager instance;

    [System.Serializable]
    public class TimePeriod
    {
        public Vector2 TimeStart;
        public Vector2 TimeEnd;

        public Vector2 FogLinearStart;
        public Vector2 FogLinearEnd;

        public Color FogColorStart;
        public Color FogColorEnd;
    }

    private TimePeriod curTimePeriod;

    public Transform Sun;
    public Light SunLight;
    public Material skyboxMaterial;

    public float minIntensity;

    /// <summary>
    /// -1 means no second recorded yet; the first ProgressTime call only records it.
    /// </summary>
    private int lastSecond = -1;
    private float minutePerRealSecond;
    /// <summary>
    /// Fractional game minutes carried between ticks.
    /// </summary>
    private float remainder;
    private float AnglePerHour = 15;
    /// <summary>
    /// 0.25 degrees per game minute, AnglePerHour's 15 degrees spread over 60 minutes.
    /// </summary>
    private float AnglePerMinute = 60/4f/60f;

    private float intensityPerHour;
    private float intensityPerMinute;

    private bool set = false;

    private float startAngle;
    private float toAngle;
    private float startTime;

    public List<TimePeriod> TimeLine = new List<TimePeriod>();

    /// <summary>
    /// 30 gives 60 / 30 = 2 game minutes per real second.
    /// </summary>
    public int SecondsToHoursRatio = 30; // 30 seconds to 1 hour
    public float maxIntensity = 1;

    void Awake()
    {
        if (instance != null)
        {
            return;
        }
        instance = this;

        minutePerRealSecond = 60f / SecondsToHoursRatio;

        // Intensity climbs from minIntensity to maxIntensity over the 6 hours before noon.
        intensityPerHour = (maxIntensity - minIntensity) / 6f;
        intensityPerMinute = intensityPerHour / 60f;
    }

    void FixedUpdate()
    {
        if (set && GameData.instance != null && GameData.instance.GameStarted)
        {
            ProgressTime();
        }
    }

    void Update()
    {
        if(set)
        {
            // LerpAngle clamps its t to 1, so the sun reaches toAngle one second after SetSun and
            // takes the shorter way round.
            Sun.eulerAngles = new Vector3(0, 0, Mathf.LerpAngle(startAngle, toAngle, Time.time - startTime));
        }
    }

    public void InitSun()
    {
        // Noon maps to 0 degrees and midnight to -180; 18:00 gives 90.
        float theta = AnglePerHour * GameData.instance.Hour + AnglePerMinute * GameData.instance.Minute - 180;
        Debug.Log(Sun);
        Sun.eulerAngles = new Vector3(0, 0, theta);

        startAngle = theta;
        toAngle = theta;

        SetIntensity();

        TimePeriod period = null;
        for (int i = 0; i < TimeLine.Count; i++)
        {
            TimePeriod candidate = TimeLine[i];
            // Keeps the last period, in list order, whose start is not after the current time.
            if (GameData.instance.Hour * 60 + GameData.instance.Minute >= candidate.TimeStart.x * 60 + candidate.TimeStart.y)
            {
                period = candidate;
            }
        }

        if (period != null)
        {
            curTimePeriod = period;
            SetFog();
        }
        else
        {
            Debug.LogError("Something went horribly wrong here");
        }

        set = true;
    }

    public void SetFog()
    {
        int curhour = GameData.instance.Hour;
        int curmin = GameData.instance.Minute;

        int ts = Mathf.RoundToInt(curTimePeriod.TimeStart.x * 60 + curTimePeriod.TimeStart.y);
        int te = Mathf.RoundToInt(curTimePeriod.TimeEnd.x *60+ curTimePeriod.TimeEnd.y);

        int diff = te - ts;
        int prog = (curhour*60) + curmin - ts;

        // Fraction through the period: 6:00 to 12:00 at 9:00 gives 180 / 360 = 0.5.
        float progress = prog * 1.0f / (diff * 1.0f);

        RenderSettings.fogColor = Color.Lerp(curTimePeriod.FogColorStart, curTimePeriod.FogColorEnd, progress);
       
        Vector2 linear = Vector2.Lerp(curTimePeriod.FogLinearStart, curTimePeriod.FogLinearEnd, progress);
        RenderSettings.fogStartDistance = linear.x;
        RenderSettings.fogEndDistance = linear.y;

        // At or past the period's end, the next period, wrapping to the first, is used from the
        // next call on.
        if (GameData.instance.Hour * 60 + GameData.instance.Minute >= te)
        {
            int index = TimeLine.IndexOf(curTimePeriod) + 1;
            if (index == TimeLine.Count)
                index = 0;

            curTimePeriod = TimeLine[index];
        }
    }

    public void SetSun()
    {
        startTime = Time.time;
        startAngle = Sun.eulerAngles.z;
        toAngle = GameData.instance.Hour * AnglePerHour + AnglePerMinute * GameData.instance.Minute - 180;
        SetIntensity();
    }

    public void SetIntensity()
    {
        // 12 gives 6 steps (maximum) and 6 or 18 give 0 (minimum); before 6 or after 18 it goes
        // negative and the clamp holds the minimum.
        int dowPos = 6 - Mathf.Abs(12 - GameData.instance.Hour);
        float intensityHour = minIntensity + intensityPerHour * dowPos;
        // Minutes add intensity up to hour 12 and subtract it afterwards.
        float intensityMin = intensityPerMinute * GameData.instance.Minute * (GameData.instance.Hour <= 12 ? 1 : -1);

        SunLight.intensity = Mathf.Clamp(intensityHour + intensityMin, minIntensity, maxIntensity);

        skyboxMaterial.SetFloat("_DayNightBlend", SunLight.intensity);
    }

    void ProgressTime()
    {
        System.DateTime d = System.DateTime.Now;
        
        if(lastSecond == -1){
            lastSecond = d.Second;
            return;
        }

        if(lastSecond == d.Second){
            return;
        }

        // Wraps past second 0: from 58 to 1 gives -57, then 3.
        int diff = d.Second - lastSecond;

        if(diff < 0)
        {
            diff = 60 - Mathf.Abs(diff);
        }
        
        // Three seconds at 2 minutes each plus 0.5 carried gives 6.5, so 6 minutes are added and
        // 0.5 kept.
        float totalDiff = diff * minutePerRealSecond + remainder;

        int amountToAdd = Mathf.FloorToInt(totalDiff);

        remainder = totalDiff - amountToAdd;

        int currentMinute = GameData.instance.Minute;

        int newMin = currentMinute + amountToAdd;

        // Minute overflow rolls into hours: 58 + 5 = 63 gives one hour and 3 minutes, and hours
        // wrap at 24.
        if(newMin > 59)
        {
            int roundHours = newMin/60;
            int remainingMinutes = newMin % 60;

            int currentHour = GameData.instance.Hour + roundHours;
            if(currentHour >= 24)
            {
                currentHour %= 24;
            }

            GameData.instance.UpdateTime(currentHour, remainingMinutes);
        }
        else
        {
            GameData.instance.UpdateTime(GameData.instance.Hour, newMin);
        }

        SetSun();
        SetFog();

        lastSecond = d.Second;
    }
}
