/*
 * Shows the victory overlay while the Success state is active. On entry it plays confetti and pops
 * the header in from scale 3 and alpha 0 to full size and opacity over 0.4 s. Three seconds after
 * entry it requests the Result state. It hides on leaving Success. The confetti keeps running
 * until Title starts.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using DG.Tweening;

public class SuccessUI : MonoBehaviour
{
    [SerializeField] ParticleSystem Confetti = default;
    [SerializeField] CanvasGroup HeaderCanvasGroup = default;
    [SerializeField] Transform HeaderTransform = default;

    void Start()
    {
        gameObject.SetActive(false);

        StateManager.Success.OnStart.Subscribe(
            _ => { 
                Confetti.Play();
                gameObject.SetActive(true);
                HeaderCanvasGroup.alpha = 0;
                HeaderTransform.localScale = Vector3.one * 3;
                HeaderCanvasGroup.DOFade(1, 0.4f).SetEase(Ease.OutCubic);
                HeaderTransform.DOScale(1, 0.4f).SetEase(Ease.OutQuad);
            });

        // This is a separate delayed subscription, so the 3 s timer starts when Success starts,
        // independent of the tweens.
        StateManager.Success.OnStart.Delay(TimeSpan.FromSeconds(3.0)).Subscribe(a => StateManager.Instance.ShiftTo(StateManager.Result));
        StateManager.Success.OnEnd.Subscribe(a => gameObject.SetActive(false));
        StateManager.Title.OnStart.Subscribe(a => Confetti.Stop());
    }
}
