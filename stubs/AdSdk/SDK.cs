// Stand-in for the ad SDK (SDK, ADType; an ad service is not rebuilt; see README "Stand-ins").
using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>The ad placements the game asks for.</summary>
public enum ADType
{
    AD_Screen_Play,
    AD_Screen_Setting,
    AD_Screen_Statistics,
    AD_Screen_Store,
    AD_Screen_Win,
    AD_QuitGame
}

/// <summary>
/// Ads without an ad service: an ad prints its type; a rewarded video "plays" for one second of game
/// time and then calls the reward callback, or the failure callback when GAME_AD_FAIL is set.
/// </summary>
public class SDK
{
    const float VideoSeconds = 1f;

    private static SDK instance;

    public static SDK GetInstence() => instance ?? (instance = new SDK());

    public static void ShowAD(ADType type)
    {
        Debug.Log("Ad: " + type);
    }

    public void ShowADVideo(UnityAction onReward, UnityAction onFail)
    {
        bool fail = !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_AD_FAIL"));
        UniRx.FrameClock.When(MakeDue(), () =>
        {
            Debug.Log(fail ? "Ad video: failed" : "Ad video: rewarded");
            (fail ? onFail : onReward)?.Invoke();
        });
    }

    static Func<bool> MakeDue()
    {
        float end = Time.time + VideoSeconds;
        return () => Time.time >= end - 1e-5f;
    }
}
