/*
 * Runs the in-game HUD, visible from the countdown until the result. It creates a name anchor per
 * player and a direction guide per opponent, binds them to the player and the active enemies one
 * frame into the countdown, and moves the guides on each fixed update of countdown and play. Kill
 * events raise a floating "+N" label and a defeat popup, blow events raise a distance popup, and
 * the per-game kill count feeds a counter.
 */
using System.Collections.Generic;
using DG.Tweening;
using HyperCasual;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class InGameUI : SingletonMonoBehaviour<InGameUI>
{
    [SerializeField] private NameAnchor nameAnchorPrefab;
    [SerializeField] private DirectionGuide directionGuidePrefab;
    [SerializeField] private BallHolderController player;
    [SerializeField] private Camera Camera;

    [SerializeField] private Text scaleUpText;
    [SerializeField] private Text killCountText;

    [SerializeField] private IngamePraisePopup praisePopup;

    private List<NameAnchor> nameAnchorList = new List<NameAnchor>();
    private List<DirectionGuide> dirGuideList = new List<DirectionGuide>();

    private Vector3 scaleupTextDefPos;

    private void Start()
    {
        // The subscriptions below aren't tied to this object's active state, so the CountDown
        // handler can turn it back on.
        gameObject.SetActive(false);

        scaleupTextDefPos = scaleUpText.transform.position;

        StateManager.Title.OnStart.Subscribe(a => gameObject.SetActive(false));

        StateManager.CountDown.OnStart.Subscribe(a =>
        {
            gameObject.SetActive(true);
        });

        // Delayed a frame to run after the same-frame CountDown handlers. Anchor 0 takes the local
        // player; enemy k (from 0) takes anchor k+1 and guide k, there being one fewer guide than
        // anchors.
        StateManager.CountDown.OnStart
            .DelayFrame(1)
            .Subscribe(a =>
            {
                int c = 0;
                nameAnchorList[c].Camera = Camera;
                nameAnchorList[c++].SetPlayer(player);

                foreach (var p in SingletonMonoBehaviour<GameRuleController>.Instance.ActiveEnemies)
                {
                    nameAnchorList[c].SetPlayer(p);
                    dirGuideList[c - 1].Init(p, Random.ColorHSV());
                    c++;
                }
            });

        StateManager.CountDown.OnFixedUpdate.Subscribe(a =>
        {
            dirGuideList.ForEach(dirGuide => dirGuide.UpdatePosition());
        });

        StateManager.Game.OnFixedUpdate.Subscribe(a =>
        {
            dirGuideList.ForEach(dirGuide => dirGuide.UpdatePosition());
        });

        StateManager.Result.OnStart.Subscribe(a =>
        {
            gameObject.SetActive(false);
        });

        // Creates PlayerNum anchors and PlayerNum − 1 guides, the sizes that the index pairing
        // relies on; SetAsFirstSibling places each behind the existing UI children, since earlier
        // siblings draw first.
        for (int i = 0; i < SingletonMonoBehaviour<GameRuleController>.Instance.PlayerNum; ++i)
        {
            var name = Instantiate(nameAnchorPrefab, transform);
            name.transform.SetAsFirstSibling();
            name.Camera = Camera;
            nameAnchorList.Add(name);
        }

        for (int i = 0; i < SingletonMonoBehaviour<GameRuleController>.Instance.PlayerNum - 1; ++i)
        {
            var dirGuide = Instantiate(directionGuidePrefab, transform);
            dirGuide.transform.SetAsFirstSibling();
            dirGuide.camera = Camera;
            dirGuideList.Add(dirGuide);
        }

        player.OnKillPlayer += (count, enemy) =>
        {
            scaleUpText.transform.position = scaleupTextDefPos;
            scaleUpText.gameObject.SetActive(true);
            // Shown as count plus one, so 2 displays "+3"; the label rises 30 units in 0.2 s, then
            // a second later resets and hides.
            scaleUpText.text = string.Format("+{0}", count + 1);
            scaleUpText.transform.DOMoveY(scaleupTextDefPos.y + 30f, 0.2f).SetEase(Ease.OutExpo)
                .OnComplete(() => DOVirtual.DelayedCall(1f,
                    () =>
                    {
                        scaleUpText.transform.position = scaleupTextDefPos;
                        scaleUpText.gameObject.SetActive(false);
                    }));
            praisePopup.ActiveDefeatedPopup(enemy);
        };

        player.OnBlowingOtherPlayer += (distance, diff, enemy) =>
        {
            praisePopup.ActiveBlowingPopup(enemy, distance);
        };

        //	ゲーム中のキル数表示
        ScoreManager.Instance.OnUpdateKillPerOneGame.Subscribe(count =>
        {
            killCountText.text = string.Format("x {0}", count);
        });
    }
}
