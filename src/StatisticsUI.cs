/*
 * Drives the statistics panel, which slides in from 800 units right when the StatisticsUI state
 * starts and slides back out, then deactivates, when it ends. Start builds one row per statistic,
 * pairing a localization key with a getter that reads ScoreManager and formats the value.
 * UpdateStatus re-reads every getter and re-localizes every label, so the panel shows fresh
 * numbers each time it opens. The back button requests Title.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class StatisticsUI : MonoBehaviour
{
    [SerializeField] Button BackButton = default;
    [SerializeField] Transform Base = default;

    [SerializeField] StatisticsElement elementPrefab;
    [SerializeField] Transform elementBase;
    [Space]
    [SerializeField] Text textQuality;
    [SerializeField] Text textQualityHigh, textQualityLow;


    /// <summary>
    /// Rows are created once in Start and reused; only their text is rewritten.
    /// </summary>
    List<elementData> elements = new List<elementData>();
    void Start()
    {
        gameObject.SetActive(false);

        // This parks the panel off-screen so the first open has a slide-in to animate.
        Base.localPosition += Vector3.right * 800;
        StateManager.StatisticsUI.OnStart.Subscribe(_ =>
        {
            SettingManager.Instance.isExistChanges = false;

            gameObject.SetActive(true);
            Base.DOLocalMoveX(0, 0.5f).SetEase(Ease.OutBack);


            UpdateStatus();
        });

        StateManager.StatisticsUI.OnEnd.Subscribe(_ =>
        {
            Base.DOLocalMoveX(800, 0.5f).SetEase(Ease.InBack).OnComplete(() =>
            {
                gameObject.SetActive(false);
            });
        });

        // Each row instantiates its own element under elementBase. The lambda is stored, not run,
        // so values are read at refresh time. The rank row joins two strings with a space, giving
        // the rank name followed by the partial rank.
        elements.Add(new elementData("common.rankdef", () =>
        {
            return string.Format("{0} {1}",
             RankIcons.Instance.LocalizedRankName(ScoreManager.Instance.Rank), RankIcons.Instance.partialRankFromRank(ScoreManager.Instance.Rank));

        }, Instantiate(elementPrefab, elementBase)));
        elements.Add(new elementData("statistics.playcount", () => { return ScoreManager.Instance.PlayCount.ToString(); }, Instantiate(elementPrefab, elementBase)));
        elements.Add(new elementData("statistics.bestorder", () => { return ScoreManager.Instance.BestOrder.ToString(); }, Instantiate(elementPrefab, elementBase)));
        elements.Add(new elementData("statistics.victory", () => { return ScoreManager.Instance.TopCount.ToString(); }, Instantiate(elementPrefab, elementBase)));
        elements.Add(new elementData("statistics.exp", () => { return ScoreManager.Instance.Exp.ToString(); }, Instantiate(elementPrefab, elementBase)));
        elements.Add(new elementData("statistics.totalkill", () => { return ScoreManager.Instance.TotalKillCount.ToString(); }, Instantiate(elementPrefab, elementBase)));
        elements.Add(new elementData("statistics.killperone", () => { return ScoreManager.Instance.MaxKillPer1Game.ToString(); }, Instantiate(elementPrefab, elementBase)));
        // The value is prefixed with x and shown with one decimal, so 3.14 becomes x3.1.
        elements.Add(new elementData("statistics.maxballsize", () => { return "x" + ScoreManager.Instance.MaxSnowballSizeRate.ToString("0.0"); }, Instantiate(elementPrefab, elementBase)));
        // In a custom numeric format the m is copied literally, so 12.34 displays as 12.3m.
        elements.Add(new elementData("statistics.totalrunlength", () => { return ScoreManager.Instance.TotalRunLength.ToString("0.0m"); }, Instantiate(elementPrefab, elementBase)));
        elements.Add(new elementData("statistics.maxblowdistance", () => { return ScoreManager.Instance.MaxBlowDistance.ToString("0.0m"); }, Instantiate(elementPrefab, elementBase)));
        elements.Add(new elementData("statistics.totalblowdistance", () => { return ScoreManager.Instance.TotalBlowDistance.ToString("0.0m"); }, Instantiate(elementPrefab, elementBase)));

        // This fills the rows once so they hold values even before the state first starts.
        UpdateStatus();
        // The Title request succeeds because Awake registered StatisticsUI → Title through Title <
        // StatisticsUI.
        BackButton.onClick.AddListener(() =>
        {
            StateManager.Instance.ShiftTo(StateManager.Title);
        });
    }
    /// <summary>
    /// The label is localized again on each call rather than cached, so it follows the current
    /// language whenever the panel refreshes.
    /// </summary>
    void UpdateStatus()
    {
        foreach (var elm in elements)
        {
            elm.uiInstance.UpdateStatus(LangLocalizer.Loc(elm.langKey), elm.getValue());
        }
    }

    class elementData
    {
        public string langKey;
        public Func<string> getValue;
        public StatisticsElement uiInstance;

        public elementData(string key, Func<string> func, StatisticsElement instance)
        {
            langKey = key;
            getValue = func;
            uiInstance = instance;
        }
    }
}
