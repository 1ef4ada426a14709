/*
 * Shows a slide-in praise banner during play, either for blowing an enemy away (with the distance)
 * or for defeating one. While it is visible, two timers ticked on Game fixed updates decide when
 * it slides out: a defeat holds it 2 s plus 0.5 s, a blow 1.6 s after the latest farther hit. A
 * new hit during the hide slide cancels it and slides the banner back in, and the start of the
 * Back state clears everything.
 */
using DG.Tweening;
using HyperCasual;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class IngamePraisePopup : MonoBehaviour
{
    [SerializeField] private BallHolderController player;
    [SerializeField] private Text status;
    [SerializeField] private Text playerName;
    [SerializeField] private Text meter;

    /// <summary>
    /// Enemy and best distance of the current blow streak; a hit on another enemy restarts the
    /// streak.
    /// </summary>
    private BallHolderController currentBlowingEnemy = null;
    private float maxDistancePerOnce = 0f;
    private float blowMeterTimer = 0f;
    private float defeatingOverrideTimer = 0f;
    private Vector3 defPos;
    private Tweener deactiveTweener;

    private void Start()
    {
        defPos = transform.localPosition;
        gameObject.SetActive(false);

        StateManager.Game.OnFixedUpdate.Subscribe((_) =>
        {
            if (this.gameObject.activeInHierarchy)
            {
                if (defeatingOverrideTimer > 0)
                {
                    defeatingOverrideTimer -= Time.deltaTime;
                    return;
                }

                blowMeterTimer -= Time.deltaTime;
                if (blowMeterTimer <= 0f)
                {
                    // Parked at float.MaxValue so the hide fires once, until a new hit sets the
                    // timer again.
                    blowMeterTimer = float.MaxValue;
                    DeactiveUiWithAnimation(this.transform);
                    // Candidate enemy and best distance are cleared half a second later, while the
                    // hide slide is still running, unless a new hit has stopped the slide.
                    DOVirtual.DelayedCall(0.5f, () =>
                    {
                        if (deactiveTweener == null)
                            return;
                        currentBlowingEnemy = null;
                        maxDistancePerOnce = 0f;
                    });
                }
            }
        });

        //	リザルトに移行したら消す
        StateManager.Back.OnStart.Subscribe(_ =>
        {
            Reset();
        });
    }

    public void ActiveBlowingPopup(BallHolderController enemy, float distance)
    {
        //	ロケットランチャーなど連続で飛ばされる場合は飛距離が大きい候補を残し、それをUIに表示する
        if (!SettingManager.Instance.EnableInGamePraise)
            return;
        // Example: 5 m then 3 m on the same enemy keeps "5.00m" shown and the 3 m hit does
        // nothing; 3 m on another enemy resets the best to 0 and shows "3.00m".
        if (currentBlowingEnemy != enemy)
            maxDistancePerOnce = 0f;
        currentBlowingEnemy = enemy;
        if (maxDistancePerOnce < distance)
        {
            maxDistancePerOnce = distance;
            // Non-null means the hide slide is still running; killing it also drops its hide
            // callback, so the banner is slid back in here.
            if (deactiveTweener != null)
            {
                deactiveTweener.Kill();
                deactiveTweener = null;
                ActiveUiWithAnimation(this.transform);
            }
            blowMeterTimer = 1.6f;
            // A farther blow cuts short any remaining defeat hold.
            defeatingOverrideTimer = 0f;
            if (!this.gameObject.activeInHierarchy)
                ActiveUiWithAnimation(this.transform);

            //	弾飛ばしをした場合に表示
            status.text = LangLocalizer.Loc("ingame.blowing");
            playerName.text = enemy.PlayerName;
            meter.text = string.Format("{0:0.00}m", distance);
            status.color = Color.cyan;
            playerName.color = Color.white;
        }
    }

    public void ActiveDefeatedPopup(BallHolderController enemy)
    {
        if (SettingManager.Instance.EnableInGamePraise)
        {

            if (!this.gameObject.activeInHierarchy)
                ActiveUiWithAnimation(this.transform);
            if (deactiveTweener != null)
            {
                deactiveTweener.Kill();
                deactiveTweener = null;
                ActiveUiWithAnimation(this.transform);
            }
            // The 2 s hold runs first, then the 0.5 s meter, so a defeat stays up about 2.5 s; the
            // meter text keeps its last value.
            blowMeterTimer = 0.5f;
            defeatingOverrideTimer = 2.0f;

            //	プレイヤーを撃破した場合に表示
            status.text = LangLocalizer.Loc("ingame.killplayer");
            playerName.text = enemy.PlayerName;
            status.color = Color.yellow;
            playerName.color = Color.red;
            status.transform.DOShakePosition(0.3f, 20f, 40, 90, false, false);
            playerName.transform.DOShakePosition(0.3f, 20f, 40, 90, false, false);
        }
    }

    private void ActiveUiWithAnimation(Transform obj)
    {
        // Moves 42 units (300 × 0.14) right of the current spot, then springs back to the rest x
        // over 1 s.
        int offset = 300;
        obj.gameObject.SetActive(true);
        obj.localPosition += Vector3.right * offset * 0.14f;
        obj.DOLocalMoveX(defPos.x, 1f).SetEase(Ease.OutElastic);
    }
    private void DeactiveUiWithAnimation(Transform obj)
    {
        int offset = 300;
        // Snaps to rest, slides 300 units right in 0.6 s, then hides and clears deactiveTweener,
        // which the half-second callback in Start checks.
        obj.localPosition = defPos;
        deactiveTweener = obj.DOLocalMoveX(defPos.x + offset, 0.6f).SetEase(Ease.InBack).OnComplete(() => { obj.gameObject.SetActive(false); deactiveTweener = null; });
    }

    private void Reset()
    {
        gameObject.SetActive(false);
        blowMeterTimer = 0f;
        defeatingOverrideTimer = 0f;
        if (deactiveTweener != null)
            deactiveTweener.Kill();
        deactiveTweener = null;
        currentBlowingEnemy = null;
        maxDistancePerOnce = 0f;
    }
}
