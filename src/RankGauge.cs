/*
 * Shows the player's rank icon and experience bar, measuring experience within the current rank's
 * band between two cumulative thresholds from ScoreManager. Start loads the stored Exp and draws
 * it once. OnUpdateView then animates currentExp up to a new total, advancing the rank whenever
 * the top of the band is crossed. The gauge hides during the tournament UI and countdown states
 * and reappears at tournament end and on the result screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using HyperCasual;
using System;
using DG.Tweening;

public class RankGauge : SingletonMonoBehaviour<RankGauge>
{
    [SerializeField]
    Image rankIcon;
    [SerializeField]
    Image gauge;
    [SerializeField]
    Text nowExpText;
    [SerializeField]
    Text requreExpText;
    [SerializeField]
    Text mythicRank;

    int rank;
    /// <summary>
    /// This is a float so the animation can add fractional amounts each frame. It holds the value
    /// the gauge currently shows, not necessarily the stored score.
    /// </summary>
    float currentExp;

    void Start()
    {
        currentExp = ScoreManager.Instance.Exp;
        Init();

        StateManager.TournamentUI.OnStart.Subscribe(a =>
        {
            this.gameObject.SetActive(false);
        });
        StateManager.TournamentUI.OnEnd.Subscribe(a =>
        {
            this.gameObject.SetActive(true);
        });
        StateManager.CountDown.OnStart.Subscribe(a =>
        {
            this.gameObject.SetActive(false);
        });
        StateManager.Result.OnStart.Subscribe(a =>
        {
            this.gameObject.SetActive(true);
        });
    }

    void Init(){
        rank = ScoreManager.Instance.Rank;
        
        int req = ScoreManager.Instance.GetTotalRequreExp(rank); 
        // Rank 0 has no lower band, so its band starts at 0. Example: thresholds of 100 for rank-1
        // and 250 for rank, with 160 exp, show 60 out of 150 and a fill of 0.4.
        int prevReq = rank - 1 >= 0 ? ScoreManager.Instance.GetTotalRequreExp(rank - 1) : 0;
        int exp = (int)currentExp - prevReq;

        float prog = (float)exp / (req - prevReq);
        nowExpText.text = exp.ToString();
        requreExpText.text = (req - prevReq).ToString();
        gauge.fillAmount = prog;

        rankIcon.sprite = RankIcons.Instance.GetImageFromIdx(rank);
        mythicRank.gameObject.SetActive(RankIcons.Instance.IsMythic(rank));
        if(RankIcons.Instance.IsMythic(rank)){
            mythicRank.text = RankIcons.Instance.MythicRankFromRank(rank).ToString();
        }
    }

    public void OnUpdateView(int next)
    {
        // Each call starts its own coroutine, and concurrent ones share currentExp and rank.
        StartCoroutine(UpdateGauge(next));
    }

    IEnumerator UpdateGauge(int nextExp)
    {
        int req = ScoreManager.Instance.GetTotalRequreExp(rank);
        int prevReq = rank - 1 >= 0 ? ScoreManager.Instance.GetTotalRequreExp(rank - 1) : 0;

        while(currentExp < nextExp)
        {
            // Advances 40 percent of the current band per second, so filling a whole band takes
            // 2.5 seconds whatever its size.
            currentExp += Time.deltaTime * (req - prevReq) * 0.4f;
            // At most one rank-up happens per frame. After the band is replaced, the next frame
            // keeps filling the new band.
            if (currentExp >= req){
                rank ++;
                req = ScoreManager.Instance.GetTotalRequreExp(rank);
                prevReq = ScoreManager.Instance.GetTotalRequreExp(rank-1);

                rankIcon.sprite = RankIcons.Instance.GetImageFromIdx(rank);
                mythicRank.gameObject.SetActive(RankIcons.Instance.IsMythic(rank));
                if(RankIcons.Instance.IsMythic(rank)){
                    mythicRank.text = RankIcons.Instance.MythicRankFromRank(rank).ToString();
                }
            }

            int exp = (int)currentExp - prevReq;

            nowExpText.text = exp.ToString();
            requreExpText.text = (req - prevReq).ToString();
            float prog = (currentExp - prevReq) / (req - prevReq);
            gauge.fillAmount = prog;

            yield return null;
        }

        // Snaps to the exact target, removing any overshoot from the last frame step, and redraws
        // once. If currentExp already reached nextExp, the loop is skipped and only this part
        // runs.
        currentExp = nextExp;
        {
            int exp = (int)currentExp - prevReq;

            nowExpText.text = exp.ToString();
            requreExpText.text = (req - prevReq).ToString();
            float prog = (currentExp - prevReq) / (req - prevReq);
            gauge.fillAmount = prog;
        }
    }
}
