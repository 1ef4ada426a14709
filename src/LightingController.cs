/*
 * Sets the sun, ambient and sea colours and toggles scenery objects for a day, evening or night
 * look. It advances to the next look after rotateCount ends of the Back state, wrapping from night
 * back to day.
 */
using HyperCasual;
using UnityEngine;
using UniRx;
using System;

public class LightingController : SingletonMonoBehaviour<LightingController>
{
    public enum LightTime
    {
        Day,
        Evening,
        Night
    }

    [Serializable]
    private class LightSetting
    {
        public GameObject MiscObjecs;
        
        public Color SunColor;
        public Color SeaColor;
        public Color Ambient;
        public Color WheelTrailColor;
    }



    [SerializeField] private Light Light;
    [SerializeField] private Material LPWater;
    [SerializeField] private Material WheelTrail;
    [SerializeField] private LightSetting Day;
    [SerializeField] private LightSetting Evening;
    [SerializeField] private LightSetting Night;
    [SerializeField] public int rotateCount = 2;

    private int playcount;
    //  0ならDay、1ならEvening、2ならNight
    private int timeIndex;

    void Start()
    {
        playcount = ScoreManager.Instance.PlayCount;
        // The starting phase assumes two plays per phase, independent of rotateCount: PlayCount 7
        // gives 7 % 6 = 1 and 1 / 2 = 0 (Day), with 7 % 2 = 1 play already spent in it.
        timeIndex = (playcount % 6) / 2;
        playcount = playcount % 2;
        ChangeLighting((LightTime)timeIndex);

        StateManager.Back.OnEnd.Subscribe(a =>
        {
            playcount++;
            if (playcount >= rotateCount)
            {
                playcount = 0;
                timeIndex = (timeIndex + 1) % 3;
                ChangeLighting((LightTime)timeIndex);
            }
        });
    }

    public void ChangeLighting(LightTime time)
    {
        LightSetting set;
        switch (time)
        {
            case LightTime.Day:
            // Values outside the enum fall to Day.
            default:
                set = Day;
                break;
            case LightTime.Evening:
                set = Evening;
                break;
            case LightTime.Night:
                set = Night;
                break;
        }

        Light.color = set.SunColor;
        RenderSettings.ambientLight = set.Ambient;
        LPWater.SetColor("_SunColor", set.SunColor);
        LPWater.SetColor("_Color", set.SeaColor);
        // Reference comparison, so the chosen setting's scenery object is switched on and the
        // other two off.
        Day.MiscObjecs.SetActive(set == Day);
        Evening.MiscObjecs.SetActive(set == Evening);
        Night.MiscObjecs.SetActive(set == Night);
    }
}
