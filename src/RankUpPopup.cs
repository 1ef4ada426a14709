/*
 * ScoreManager.OnUpdateRank records the new rank as pending. The next time the title state starts,
 * the popup opens and plays an animation from ScoreManager.prevRank up to that rank. Closing
 * shrinks the popup toward the RankGauge, fades the backdrop and may chain into the skin popup.
 * Header and button labels are refreshed through LangLocalizer's change listener.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HyperCasual;
using UniRx;
using DG;
using DG.Tweening;

public class RankUpPopup : SingletonMonoBehaviour<RankUpPopup>
{
    [SerializeField] CanvasGroup BlindForRankUpView;
    [SerializeField] Image RankIconOfRankUp;
    [SerializeField] Text RankName;
    [SerializeField] Text mythicRank;

    [Space]
    [SerializeField] Text textHeader;
    [SerializeField] Text textCloseButton;

    int pendingRank;
    Vector3 iconDefPos;

    void Start()
    {
        this.gameObject.SetActive(false);
        BlindForRankUpView.gameObject.SetActive(false);

        // Captured before any animation moves the icon, so each run can restore the icon's layout
        // position.
        iconDefPos = RankIconOfRankUp.transform.localPosition;

        LangLocalizer.AddActiveChangeListener(() => {
            textHeader.text = LangLocalizer.Loc("rankup.title");
            textCloseButton.text = LangLocalizer.Loc("rankup.ok");
        });

        StateManager.Title.OnStart.Subscribe(a =>
        {
            if (ShouldOpen()){
                Open();
            }
        });

        ScoreManager.Instance.OnUpdateRank.Subscribe(SetRankUpView);
        pendingRank = 0;
    }

    public void SetRankUpView(int nextRank)
    {
        // Only the latest rank is kept, and a value of 0 counts as nothing pending.
        pendingRank = nextRank;
    }

    public bool ShouldOpen(){
        return pendingRank > 0;
    }

    public void Open(){
        // The object must be active before StartCoroutine, because Unity cannot start a coroutine
        // on an inactive object. Pending is cleared afterwards so the next title visit does not
        // replay the animation.
        this.gameObject.SetActive(true);
        StartCoroutine(RankUpAnimation(pendingRank));
        pendingRank = 0;
    }

    string MakeRankName(int rank)
    {
        string rankName = LangLocalizer.Loc("common.rank."+ScoreManager.RankNames[Mathf.Min(rank / 5, ScoreManager.RankNames.Length - 1)]);
        int rankIdx = RankIcons.Instance.IsMythic(rank) ? RankIcons.Instance.MythicRankFromRank(rank) : (rank % 5) + 1;
        return $"{rankName} {rankIdx}";
    }

    IEnumerator RankUpAnimation(int nextRank)
    {
        int leftDistance = 2;

        int prevRank = ScoreManager.Instance.prevRank;

        BlindForRankUpView.gameObject.SetActive(true);
        BlindForRankUpView.alpha = 0f;

        BlindForRankUpView.DOFade(1f, 0.5f);

        transform.localScale = Vector3.one * 0.2f;
        transform.DOScale(1f, 0.6f).SetEase(Ease.OutBack);

        // Recentres on the parent, because closing moves the popup toward the gauge.
        transform.position = transform.parent.position;

        RankIconOfRankUp.sprite = RankIcons.Instance.GetImageFromIdx(prevRank);
        RankIconOfRankUp.transform.localPosition = iconDefPos;
        setForMythic(prevRank);
        RankName.text = MakeRankName(prevRank);

        yield return new WaitForSeconds(0.5f);

        RankIconOfRankUp.transform.DOMoveX(-leftDistance, 0.25f).SetRelative().SetEase(Ease.InExpo);

        yield return new WaitForSeconds(0.5f);

        // Shows each rank strictly between prevRank and nextRank. For 3 to 6 it passes through 4
        // and 5, and the final step shows 6. Each pass puts the icon 2 units right of its start
        // and slides it 4 units left.
        for (int i = 1; i < nextRank - prevRank; i++)
        {
            // Slide time shrinks by 0.03 per step with a floor of 0.1: 0.29 at step 1, 0.11 at
            // step 7 and 0.1 from step 8 on. The wait between steps stays at 0.32.
            float speed = Mathf.Max(0.32f - 0.03f * i, 0.1f);
            RankName.text = MakeRankName(i + prevRank);

            RankIconOfRankUp.sprite = RankIcons.Instance.GetImageFromIdx(i + prevRank);
            setForMythic(i + prevRank);
            RankIconOfRankUp.transform.position += Vector3.right * leftDistance * 2;
            RankIconOfRankUp.transform.DOMoveX(- leftDistance * 2, speed).SetRelative();
            
            yield return new WaitForSeconds(0.32f);
        }

        yield return new WaitForSeconds(0.2f);

        RankName.text = MakeRankName(nextRank);

        RankIconOfRankUp.sprite = RankIcons.Instance.GetImageFromIdx(nextRank);
        setForMythic(nextRank);
        // Clears the slide offset and pops the icon from scale 1.5 down to 1.
        RankIconOfRankUp.transform.localPosition = iconDefPos;
        RankIconOfRankUp.transform.localScale = Vector3.one * 1.5f;
        RankIconOfRankUp.transform.DOScale(1f, 1).SetEase(Ease.OutBounce);
    }

    private void setForMythic(int rank){
        bool active = RankIcons.Instance.IsMythic(rank);
        mythicRank.gameObject.SetActive(active);
        if(active){
            mythicRank.text = RankIcons.Instance.MythicRankFromRank(rank).ToString();
        }
    }

    public void OnClickCloseRankUp()
    {
        transform.DOScale(0.2f, 0.5f).SetEase(Ease.InBack);
        transform.DOMove(RankGauge.Instance.transform.position, 0.5f).SetEase(Ease.InQuint);

        BlindForRankUpView.DOFade(0f, 0.5f)
            .OnComplete(() => {
                BlindForRankUpView.gameObject.SetActive(false);
                this.gameObject.SetActive(false);

                // Runs only after the fade finishes, so the skin popup opens once this one is
                // hidden.
                if (UseSkinPopup.Instance.ShouldPopup()){
                    UseSkinPopup.Instance.Open();
                }
            });
    }
}
