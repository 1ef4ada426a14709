/*
 * Pulses a notification icon with a coroutine that loops forever. Each loop scales the icon up to
 * 1.4 over 0.6 seconds, then bounces it back to 1, and repeats every 3.6 seconds. The loop
 * restarts whenever the object is enabled, and EnabledAnimation can stop or restart it.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class NotificationIconMover : MonoBehaviour
{
    Coroutine coroutine;
    Tweener tweener;
    private void OnEnable()
    {
        this.transform.localScale = Vector3.one;
        // The old loop and its tween are stopped first, so two loops never run at once and a
        // leftover tween cannot override the reset scale.
        if(coroutine != null) this.StopCoroutine(coroutine);
        if(tweener != null) tweener.Kill();
        this.coroutine = StartCoroutine(Animation());
    }

    public void EnabledAnimation(bool enabled)
    {
        if (coroutine != null) this.StopCoroutine(coroutine);
        if (tweener != null) tweener.Kill();

        if (enabled)
        {
            this.coroutine = StartCoroutine(Animation());

        }
        else
        {
            this.transform.localScale = Vector3.one;
        }
    }

    private IEnumerator Animation()
    {
        while (true)
        {
            tweener = this.transform.DOScale(1.4f, 0.6f).SetEase(Ease.OutQuad);
            yield return new WaitForSeconds(0.6f);
            tweener = this.transform.DOScale(1f, 1f).SetEase(Ease.OutBounce);
            yield return new WaitForSeconds(3f);
        }
    }

}
