/*
 * Runs the pre-match overlay. It hides itself at start and appears on CountDown. For early plays
 * it shows a tutorial popup whose close button pops in after a set delay; closing it, or skipping
 * the tutorial, starts the Ready animation, which shifts the state to Game after 2 seconds.
 * Entering Game swaps Ready for an animated GO, and one second later GO and the whole overlay
 * hide.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;
using DG.Tweening;
using HyperCasual;

/// <summary>
/// プレイヤーのUI操作に関する処理
/// ボタン入力処理なども
/// </summary>
public class CountDownUI : MonoBehaviour
{
    //!< Ready画像の座標Transform
    [SerializeField] Transform ReadyText;
    //!< GO画像のオブジェクト
    [SerializeField] GameObject GoText;

    [SerializeField] private GameObject TutorialViewer;
    [SerializeField] private Transform TutorialPopup;
    [SerializeField] private Button TutorialCloseButton;

    [Space]
    [SerializeField] Text textReady;
    [SerializeField] Text textGo;

    private int flagcount;

    /// <summary>
    /// セットアップ
    /// </summary>
    private void Start()
    {
        gameObject.SetActive(false);

        // These handlers and the subscriptions below are not bound to this object's lifetime, so
        // they still fire while it is inactive.
        LangLocalizer.AddActiveChangeListener(() =>
        {
            textReady.text = LangLocalizer.Loc("countdown.ready");
            textGo.text = LangLocalizer.Loc("countdown.go");
        });

        //カウントダウンフェーズ開始時の描画設定
        StateManager.CountDown
            .OnStart
            .Subscribe(a => {
                flagcount = 0;
                gameObject.SetActive(true);
                TutorialViewer.SetActive(false);
                GoText.SetActive(false);

                // The tutorial shows while PlayCount is below the configured count, so a count of
                // 2 shows it on plays 0 and 1. InGameUI stays hidden until the popup closes.
                if(SingletonMonoBehaviour<ScoreManager>.Instance.PlayCount < SingletonMonoBehaviour<SettingManager>.Instance.PlayCountToShowDetailedTutorial)
                {
                    SingletonMonoBehaviour<InGameUI>.Instance.gameObject.SetActive(false);
                    ReadyText.gameObject.SetActive(false);
                    TutorialPopup.gameObject.SetActive(true);
                    TutorialPopup.localScale = Vector3.zero;
                    TutorialPopup.DOScale(1, 0.5f).SetEase(Ease.OutBack);

                    TutorialCloseButton.transform.localScale = Vector3.zero;
                    // The close button stays at zero scale until the configured delay passes. The
                    // final true makes the delay ignore time scale.
                    DOVirtual.DelayedCall(SingletonMonoBehaviour<SettingManager>.Instance.TimeToDisplayTutorialCloseButton,
                        () => TutorialCloseButton.transform.DOScale(1, 0.5f).SetEase(Ease.OutBack), true);
                }
                else
                {
                    StartCountDown();
                }
            });

        //演劇フェーズ開始時の描画設定
        StateManager.Game
            .OnStart
            .Subscribe(a => {
                ReadyText.gameObject.SetActive(false);
                GoText.SetActive(true);
                GoText.transform.localScale = Vector3.one * 0.1f;
                GoText.transform.DOScale(1, 0.3f).SetEase(Ease.OutBack);
            });

        // A separate delayed stream hides GO and the overlay one second after Game begins, after
        // its 0.3 s pop-in.
        StateManager.Game
            .OnStart
            .Delay(TimeSpan.FromSeconds(1))
            .Subscribe(a => {
                GoText.gameObject.SetActive(false);
                gameObject.SetActive(false);
            });

        TutorialCloseButton.onClick.AddListener(() => {
            TutorialPopup.DOScale(0f, 0.6f).SetEase(Ease.InBack);
            // Waits the same 0.6 s as the shrink, so InGameUI and the countdown return only once
            // the popup is gone.
            DOVirtual.DelayedCall(0.6f, () =>
            {
                SingletonMonoBehaviour<InGameUI>.Instance.gameObject.SetActive(true);
                StartCountDown();
            }, true);
        });
    }

    private void StartCountDown()
    {
        TutorialViewer.SetActive(true);
        TutorialPopup.gameObject.SetActive(false);
        ReadyText.gameObject.SetActive(true);
        ReadyText.localScale = Vector3.one * 0.1f;
        ReadyText.DOScale(1, 0.7f).SetEase(Ease.OutBack);
        // Entering Game after 2 s, regardless of time scale, triggers the GO display above.
        DOVirtual.DelayedCall(2f, () => {
            SingletonMonoBehaviour<StateManager>.Instance.ShiftTo(StateManager.Game);
        }, true);
    }
}
