using System;
using UnityEngine;
using UnityEngine.Events;

public class AdController : HyperCasual.SingletonMonoBehaviour<AdController>
{
    private bool ShowReward = false;

    // show interstitial

    /// <summary>
    /// Show intersticial AD when Game Result 
    /// Win, Lose
    /// </summary>
    public void ShowIntersticialWhenGameEnd(Action action)
    {
        // The caller's action finishes before the ad is requested.
        action();
        SDK.ShowAD(ADType.AD_Screen_Win);
    }

    /// <summary>
    /// Show Interstisial when cancel reward in roullette
    /// </summary>
    public void ShowInterstisialWhenCancelRewardInRoulette(Action action)
    {
        // No ad is shown on this path; only the callback runs.
        action();
    }

    // show reward ad
    /// <summary>
    /// Show Reward AD when game result get ExtendLiftBox
    /// </summary>
    public void ShowRewardWhenGetExtendLife(Action success, Action failure)
    {
        // success and failure are invoked from the SDK callbacks and must be non-null; success
        // also sets ShowReward.
        SDK.GetInstence().ShowADVideo(
            new UnityAction(() =>
            {
                ShowReward = true;
                success();
            }),
            new UnityAction(() =>
            {
                failure();
            })
        );
    }

    /// <summary>
    /// Show Reward AD when execute spine roulette
    /// </summary>
    public void ShowRewardBeforeSpineRoulette(Action success, Action failure)
    {
        SDK.GetInstence().ShowADVideo(
            new UnityAction(() =>
            {
                ShowReward = true;
                success();
            }),
            new UnityAction(() =>
            {
                failure();
            })
        );
    }

    /// <summary>
    /// Show Reward AD when execute DoubleExp
    /// </summary>
    public void ShowRewardWhenDoubleExp(Action success, Action failure)
    {
        SDK.GetInstence().ShowADVideo(
            new UnityAction(() =>
            {
                ShowReward = true;
                success();
            }),
            new UnityAction(() =>
            {
                failure();
            })
        );
    }

    /// <summary>
    /// Show Reward AD when Play Again Tournament
    /// </summary>
    public void ShowRewardWhenRestartTournament(Action success, Action failure)
    {
        SDK.GetInstence().ShowADVideo(
            new UnityAction(() =>
            {
                // Unlike the three methods above, this success path leaves ShowReward unchanged;
                // the life-saver method below does the same.
                success();
            }),
            new UnityAction(() =>
            {
                failure();
            })
        );
    }

    
    public void ShowRewardBeforeGetLifeSaverWhenResult(Action success, Action failure)
    {
        SDK.GetInstence().ShowADVideo(
            new UnityAction(() =>
            {
                success();
            }),
            new UnityAction(() =>
            {
                failure();
            })
        );
    }
}
