/*
 * Queues unlocked achievements and shows each one in turn as a popup with its skin model.
 * OpenAchievePopup enqueues the achievement, reserves its skin with UseSkinPopup, and starts the
 * Animation coroutine only if the popup is hidden. While the coroutine runs, further calls only
 * enqueue, and the loop drains the queue before hiding the popup again.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using HyperCasual;
using HyperCasual.User.AchievementSystem;
using UnityEngine;
using UnityEngine.UI;

public class ActivePopup : SingletonMonoBehaviour<ActivePopup>
{
    [SerializeField] private Transform skinAnchor;
    [SerializeField] private Transform backLightTransform;
    [Space] [SerializeField] private Text textHeader;

    private Queue<Achievement> reservedQueue = new Queue<Achievement>();
    private Vector3 defPos;

    void Start()
    {
        defPos = transform.localPosition;

        gameObject.SetActive(false);
        LangLocalizer.AddActiveChangeListener(() =>
        {
            textHeader.text = LangLocalizer.Loc("popup.skin.header");
        });
    }

    void Update()
    {
        backLightTransform.Rotate(0f, 0f, -100f * Time.deltaTime);
    }

    public void OpenAchievePopup(Achievement achievement)
    {
        Debug.Log("AddToPopup : " + achievement.Key);
        reservedQueue.Enqueue(achievement);
        var res = SingletonMonoBehaviour<SkinUI>.Instance.GetSkinFromAchievement(achievement);
        SingletonMonoBehaviour<UseSkinPopup>.Instance.Reserve(res);

        // If the popup is already showing, the running loop picks up the new entry.
        if (enabled == true && gameObject.activeInHierarchy == false && reservedQueue.Count > 0)
        {
            gameObject.SetActive(true);
            StartCoroutine(Animation());
        }
    }

    private IEnumerator Animation()
    {
        // One reused 4.1 second wait covers the 1.2 s slide-in and the 0.6 s slide-out, which
        // starts at 3.5 s and so ends at 4.1 s.
        var waiter = new WaitForSeconds(4.1f);

        while (reservedQueue.Count > 0)
        {
            var achievement = reservedQueue.Dequeue();
            var skinData = SingletonMonoBehaviour<SkinUI>.Instance.GetSkinFromAchievement(achievement);
            // Achievements with no skin data or UI prefab are dequeued and skipped without
            // waiting.
            if (skinData != null && skinData.skinUiInstance != null)
            {
                @Model skin = Instantiate(skinData.skinUiInstance, skinAnchor, false);
                skin.transform.localPosition = new Vector3(10f, -10f, -100);
                skin.transform.localRotation = Quaternion.Euler(10f, 150f, -5f);
                skin.transform.localScale = Vector3.one * 80f;
                skin.gameObject.SetActive(true);

                int offset = 300;
                // The popup starts 42 units (300 × 0.14) left of home, springs back to defPos.x,
                // then slides 300 units left to leave.
                transform.localPosition += Vector3.left * offset * 0.14f;
                transform.DOLocalMoveX(defPos.x, 1.2f).SetEase(Ease.OutElastic);
                transform.DOLocalMoveX(defPos.x - offset, 0.6f).SetEase(Ease.InBack).SetDelay(3.5f);

                yield return waiter;

                Destroy(skin.gameObject);
            }
        }

        // Hiding the object ends this showing; the next OpenAchievePopup starts the loop again.
        gameObject.SetActive(false);
    }
}
