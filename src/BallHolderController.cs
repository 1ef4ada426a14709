/*
 * Drives one snowball-rolling body. _FixedUpdate, called from outside, first refreshes ground
 * contact and knock-back tracking, then turns and moves the Rigidbody from the input direction,
 * growing the held ball by the distance covered. A held ball is rented from a pool by a delayed
 * coroutine that waits for ground contact, and a new one is queued after a shot, a landing without
 * one, a hit, or loss of the held ball. A hit records who caused it, so a later fall into a
 * DeadArea either spends a life on a rescue tween or credits that player with a kill.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityEngine.Events;
using DG.Tweening;
using System;
using HyperCasual;

/// <summary>
/// プレイヤー機体の操作
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class BallHolderController : MonoBehaviour
{
	[SerializeField] private float MoveSensitivity = 1;             //!<移動感度
	[SerializeField] private float RotateSensitivity = 1;           //!<回転感度
	[SerializeField] private float DefScale = 1;                    //!<スケーリング指数

	/// <summary>
	/// スノーボールPrefab
	/// </summary>
	[SerializeField] private SnowBall snowBallPrefab;

    /// <summary>
    /// スノーボール固定位置
    /// </summary>
    [SerializeField] private GameObject snowBallHoldPos;

    /// <summary>
    /// 機体入力
    /// </summary>
    [SerializeField] private ISnowBallInput input;

    [SerializeField] private RescueArm RescueObject;

    public string PlayerName { get; set; }

    public int Rank { get; set; }

    /// <summary>
    /// プレイヤーインスタンス
    /// </summary>
    private Rigidbody rigid;

    /// <summary>
    /// プレイヤーの状態フラグ：プレイヤーが地上に居るかどうか
    /// </summary>
    private bool isStanding = true;

    /// <summary>
    /// プレイヤーが死んでいるかどうか
    /// </summary>
    public bool isDead { get; private set; } = false;

    /// <summary>
    /// プレイヤーがキルを行った回数
    /// </summary>
    public int killCount { get; private set; } = 0;

    /// <summary>
    /// Each DeadArea contact with a positive count spends one life and lifts the body back instead
    /// of killing it.
    /// </summary>
    public int LifeCount { get; set; } = 0;
    /// <summary>
    /// プレイヤーが持っているスノーボール
    /// </summary>
    public SnowBall heldBall { get; private set; } = null;

    /// <summary>
    /// True while the rescue tween runs; UpdatePosition skips all movement meanwhile.
    /// </summary>
    bool isRescued = false;

    /// <summary>
    /// 地面と判定を行うレイヤー
    /// </summary>
    private int onGroundConditionLayerMask;

    /// <summary>
    /// 直前にノックバックを加えてきたプレイヤー
    /// </summary>
    public BallHolderController lastBlowPlayer { get; private set; }

    /// <summary>
    /// Position at the last qualifying hit; airborne travel is measured horizontally from here.
    /// </summary>
    Vector3 BlowedPoint = new Vector3(0, 0, 0);

    /// <summary>
    /// Distance reported on the previous step, so the event can also carry the per-step increase;
    /// reset to 0 on each hit.
    /// </summary>
    float prevBlowedDistance = 0f;

    /// <summary>
    /// Hitter credited with knock-back distance; cleared on landing and death, while lastBlowPlayer
    /// stays until the next hit.
    /// </summary>
    BallHolderController blowPlayerForBlowingDistance;

    /// <summary>
    /// プレイヤー死亡時などの通知イベント
    /// 外部からのイベント登録のみ可能
    /// </summary>
    public event Action OnDead;
    public event Action<Vector3> OnJumping;
    public event Action OnLanding;
    public event Action<int, BallHolderController> OnKillPlayer;
    public event Action OnHitSnowballToSnowball;
    public event Action OnHitSnowballToPlayer;
    /// <summary>
    /// Raised on the hitter with total distance, its increase since the last step, and the victim.
    /// </summary>
    public event Action<float, float, BallHolderController> OnBlowingOtherPlayer;
    public event Action<float> OnRun;
    /// <summary>
    /// Holds only the most recently started creation coroutine.
    /// </summary>
    private Coroutine snowballMakingReserve = null;

    public float _MoveSensitivity => MoveSensitivity;

    public float MoveSensitivityWhenPlayerLose { get; set; }

    public float MoveSensitivityWhenPlayerWin { get; set; }

    public float BlowPowerRateWhenPlayerLose { get; set; }

    public float BlowPowerRateWhenPlayerWin { get; set; }

    /// <summary>
    /// 通知用SubjectとReceiverの初期化
    /// </summary>
    private void Start()
	{
		//リジッドボディコンポーネントを格納
		rigid = GetComponent<Rigidbody>();
		
		//通常走行を判定するレイヤーマスクを取得
		onGroundConditionLayerMask = LayerMask.GetMask("FieldCollider", "BreakingField");

		//各イベント受取先処理を登録

		// カウントダウンフェーズ（遷移後）
		StateManager.CountDown
			.OnStart
			.Subscribe(a => {
				Init();
			}).AddTo(this);

		// Runs when a victim raises this body's OnKillPlayer with its own killCount. Growth is
		// (victim kills + 1) × 0.5: a victim with 2 kills adds 1.5 to scale over 0.3 s.
		OnKillPlayer += (int enemyKillCount, BallHolderController enemy) =>
		{
			killCount++;
			enemyKillCount++;
			transform.DOScale(transform.localScale.x + enemyKillCount * 0.5f, 0.3f).SetEase(Ease.OutBack).OnComplete(() =>
			{
				transform.position += new Vector3(0, 0.01f, 0);
			});
		};

		// On entering Back, a still-active held ball goes back to the pool at the origin and
		// pending creations stop. Any exception here is swallowed.
		StateManager.Back.OnStart
			.Subscribe(a => {
				try
				{
					if (heldBall != null && heldBall.gameObject.activeSelf)
					{
						heldBall.transform.position = Vector3.zero;
						heldBall.transform.rotation = Quaternion.identity;
						SingletonMonoBehaviour<PoolManager>.Instance.snowballPool.Return(heldBall);
						heldBall = null;
					}

					if (snowballMakingReserve != null)
					{
						// Every pending ball, the untracked earlier ones too (see MakeSnowBall).
						StopAllCoroutines();
					}
                }
				catch
				{

				}
			}).AddTo(this);
	}

	/// <summary>
	/// 崩壊フィールド上のコリジョンリスナー
	/// 崩壊部分に触れた際の死亡処理
	/// </summary>
	/// <param name="other">衝突したコライダー</param>
	private void OnTriggerEnter(Collider other)
	{
		//崩壊部分に落下していた際の処理
		if (other.gameObject.CompareTag("DeadArea"))
		{
			//落下時点で死んでいる場合は無視
			if (isDead) return;
            // A remaining life freezes physics, then after 0.3 s tweens the body over 2 s to a
            // safe spot at height 4. After that, physics and movement resume.
            if (LifeCount > 0)
			{
                LifeCount--;
				isRescued = true;
				rigid.isKinematic = true;
                Vector3 pos = SingletonMonoBehaviour<FieldManager>.Instance.GetSafeArea(transform.position);
                transform.DOMoveX(pos.x, 2f).SetEase(Ease.InOutQuint).SetDelay(0.3f);
				transform.DOMoveZ(pos.z, 2f).SetEase(Ease.InOutQuint).SetDelay(0.3f);
                transform.DOMoveY(4f, 2f).SetEase(Ease.OutQuad).SetDelay(0.3f).OnComplete(() => {
					rigid.isKinematic = false;
                    isRescued = false;
                    RescueObject.Bye();
				});
                RescueObject.Rescue();
                return;
			}
			//最後にノックバックを加えたプレイヤーObjectが存在していれば殺したことを通知（衝撃によって地上から割と離れた場所で死んだ場合はここに来ないと思われる）
			if (lastBlowPlayer != null)
			{
				// The killer's handler receives this body's killCount, which sizes the killer's
				// growth.
				lastBlowPlayer.OnKillPlayer?.Invoke(killCount, this);
			}
			blowPlayerForBlowingDistance = null;
			// 死亡状態へ移行
			isDead = true;

			//プレイヤー死亡通知
			OnDead?.Invoke();
		}

		//他の機体への衝突した場合
		if (other.gameObject.CompareTag("Player"))
		{
			//吹き飛ばす方向を算出（衝突方向を反転した移動ベクトル）
			var awayDir = transform.position - other.transform.position;
			// The push scales with the centre-to-centre offset, so it is larger when the centres
			// are further apart.
			rigid.AddForce(awayDir * 100, ForceMode.Acceleration);
		}
	}

	/// <summary>
	/// 物理演算関係処理
	/// </summary>
	public void _FixedUpdate()
	{
		//ステータスの更新
		UpdateStatus();
		//座標位置の更新
		UpdatePosition();
	}

	/// <summary>
	/// 初期化関数
	/// </summary>
	public void SetSnowBall()
    {
		// Passes size 0.6, the same value IsBallTooSmallToShoot compares against.
		MakeSnowBall(0.6f, 0.5f);
    }

	/// <summary>
	/// 機体を中央に戻す処理
	/// </summary>
	public void initAttitude()
	{
		// Origin, facing 135° yaw. The scale reset to DefScale also undoes growth from kills.
		initAttitude(Vector3.zero, Quaternion.Euler(0, 135, 0));
	}
    public void initAttitude(Vector3 pos, Quaternion rot)
    {
        transform.position = pos;
        transform.rotation = rot;
        transform.localScale = Vector3.one * DefScale;
    }

	/// <summary>
	/// プレイヤーのスノーボールが発射するには小さすぎる（または無い）かどうかを判定する.
	/// </summary>
	/// <returns>判定結果.</returns>
	public bool IsBallTooSmallToShoot()
	{
		var size = heldBall?.Size;
		// No ball counts as size 0, so Shoot does nothing without one. A size of exactly 0.6 may
		// be shot.
		return (size != null ? (float)size : 0.0f) < 0.6f;
	}

    /// <summary>
    /// スノーボール発射処理
    /// </summary>
    public void Shoot()
    {
		if (!IsBallTooSmallToShoot())
		{
			ShootSnowBall();
			// During CountDown ShootSnowBall keeps the ball, so this queued creation later finds
			// heldBall set and rents nothing.
			MakeSnowBall();
		}
    }

    /// <summary>
    /// プレイヤー情報初期化＋試合開始通知の関数
    /// </summary>
    private void Init()
	{
		//プレイヤーは初期状態では地上に居る
		isStanding = true;

		//プレイヤーは生存状態にする
		isDead = false;

		killCount = 0;
	}

	/// <summary>
	/// プレイヤーのステータスを更新する
	/// </summary>
	void UpdateStatus()
	{
		//地面により近い状態かどうかを判定
		var isOnGround = Physics.Raycast(transform.position + Vector3.up * 0.1f, Vector3.down, 0.2f, onGroundConditionLayerMask);

		// While airborne after a hit, reports horizontal distance from the hit point. Example: hit
		// at (0,3,0), now at (3,1,4), so distance is 5.
		if (!isStanding && blowPlayerForBlowingDistance != null)
		{
			Vector3 tmp = transform.position;
			Vector3 tmp2 = BlowedPoint;
			tmp.y = tmp2.y = 0;
			float distance = Vector3.Distance(tmp, tmp2);
			blowPlayerForBlowingDistance.OnBlowingOtherPlayer?.Invoke(distance, distance - prevBlowedDistance, this);
			prevBlowedDistance = distance;
		}

		//プレイヤーの地上の有り無しに変化があった場合
		if (isOnGround ^ isStanding && isOnGround)
		{
			//着地時
			OnLanding?.Invoke();
			// Landing without a ball starts one with the default size and 0.5 s delay.
			if (heldBall == null) MakeSnowBall();

			blowPlayerForBlowingDistance = null;

		}
		//プレイヤーの地上の有り無しを更新
		isStanding = isOnGround;
	}

	/// <summary>
	/// プレイヤーの位置を更新する
	/// </summary>
	void UpdatePosition()
	{
        if (isRescued)
        {
            return;
        }
        // Speed factor is 2 with no ball; with one it is 0.2/(0.2+size)+1. A ball of size 0.6
        // gives 1.25, nearing 1 as it grows.
        float ballSizeValocityDumping = 2f;
        if (heldBall != null) ballSizeValocityDumping = 0.2f / (0.2f + heldBall.Size) + 1;
		//入力情報から方向値を取得	
		var moveDir = input.Direction;
        // Squaring each axis while keeping its sign damps small input: 0.5 becomes 0.25, -0.5
        // becomes -0.25.
        moveDir.x = Mathf.Abs(moveDir.x) * moveDir.x;
        moveDir.z = Mathf.Abs(moveDir.z) * moveDir.z;

        //方向値の大きさが0より上界である場合（何らかの操作をしている場合）
        if (moveDir.magnitude > 0)
		{
			//機体の向きを定義（機体の向きと移動予定ベクトルを補間して現在機体が向くべき方向ベクトルを算出）
			var modifiedLookRotation = Vector3.Slerp(transform.forward, moveDir, RotateSensitivity);
			//機体の向きを技体が向くべき方向ベクトルから算出
			var newRotation = Quaternion.LookRotation(modifiedLookRotation, Vector3.up);

			//機体の向きをリジッドボディの回転に反映
			rigid.MoveRotation(newRotation);

			//移動ベクトルをリジッドボディの回転情報から再構成
			var tmpPos = transform.position;
			// With individual difficulty, speed lerps from the lose to the win value by
			// VictoryRate instead of using MoveSensitivity.
			var sensitivity = MoveSensitivity;
			if (SingletonMonoBehaviour<SettingManager>.Instance.EnableIndividualDifficulty)
            {
				float rate = SingletonMonoBehaviour<ScoreManager>.Instance.VictoryRate;
				sensitivity = Mathf.Lerp(MoveSensitivityWhenPlayerLose, MoveSensitivityWhenPlayerWin, rate);
			}
			// The step is multiplied by (scale − 1) × 0.2 + 1, so scale 2 moves 1.2 times as far.
			// It is per call, not scaled by time.
			rigid.MovePosition(rigid.position + ballSizeValocityDumping * sensitivity * modifiedLookRotation * ((transform.localScale.x - 1) * 0.2f + 1));
            
            tmpPos = rigid.position - tmpPos;
            float distance = tmpPos.magnitude;
            // The ball grows by the distance actually moved, weighted by (scale − 1) × 0.5 + 1, so
            // a scale-3 body grows it twice as fast.
            if(heldBall != null) heldBall.UpdateSize(distance * ((transform.localScale.x - 1) * 0.5f + 1));
            tmpPos.y = 0;
            // OnRun gets horizontal movement only.
            OnRun?.Invoke(tmpPos.magnitude);
        }
    }

    /// <summary>
    /// スノーボール生成処理
    /// </summary>
    private void MakeSnowBall(float size = 0.0f, float delayTime = 0.5f)
	{
        // Earlier coroutines keep running, and the heldBall null check in _MakeSnowBall stops a
        // second ball being rented.
        snowballMakingReserve = StartCoroutine(_MakeSnowBall(size, delayTime));
	}
    private System.Collections.IEnumerator _MakeSnowBall(float size, float delayTime)
	{
        yield return new WaitForSeconds(delayTime);
		yield return new WaitUntil(() => isStanding); //接地するまで待つ
        // After the delay and ground contact, skips if a ball already exists or the state is
        // Title, SkinUI or SettingUI.
        if (heldBall == null && !SingletonMonoBehaviour<StateManager>.Instance.NowStateIs(StateManager.Title)
			&& !SingletonMonoBehaviour<StateManager>.Instance.NowStateIs(StateManager.SkinUI) && !SingletonMonoBehaviour<StateManager>.Instance.NowStateIs(StateManager.SettingUI))
        {
            heldBall = SingletonMonoBehaviour<PoolManager>.Instance.snowballPool.Rent();
            heldBall.Init(this, snowBallHoldPos.transform, size);
            // A held ball grows at ratio 0.2; after a shot it switches to 0.3.
            heldBall.SizeUpRatio = 0.2f;
        }
    }

    /// <summary>
    /// スノーボール発射処理
    /// </summary>
    private void ShootSnowBall()
	{
		//カウントダウン中以外の場合
		if (!SingletonMonoBehaviour<StateManager>.Instance.NowStateIs(StateManager.CountDown) &&
			heldBall != null)
		{
			//スノーボールの加速方向を機体の前方向へと紐づけ
			heldBall.AccelDirection = transform.forward.normalized;
            //重力を有効とする
            heldBall.GetComponent<Rigidbody>().useGravity = true;
			// Clearing the anchor and heldBall hands the ball to its own motion, and this body
			// stops tracking it.
			heldBall.SizeUpRatio = 0.3f;
			heldBall.HolderAnchor = null;
			heldBall = null;
		}
	}

	/// <summary>
	/// 自分のGameObjectに属するBallが壊れたときに呼ばれる
	/// OnBallReleasedはBallが親から手放されている時にのみ呼ばれるため、それ以外の場合はこちら
	/// </summary>
	/// <param name="destroiedBall"></param>
	public void OnDestroyOwnsBall(SnowBall destroiedBall)
	{
		// Any ball other than the held one is ignored, so a shot or replaced ball queues nothing.
		if (heldBall != null && heldBall == destroiedBall)
		{
			heldBall = null;
			MakeSnowBall();
		}
	}

	/// <summary>
	/// スノーボール被弾処理
	/// </summary>
	/// <param name="shotDir">飛ばされる方向</param>
	/// <param name="snowballSize">スノーボールのサイズ</param>
	/// <param name="blowPlayer">飛ばしたプレイヤー</param>
	public void OnHitBySnowBall(Vector3 shotDir, float snowballSize, BallHolderController blowPlayer)
	{
		//吹き飛ばされる方向ベクトルを算出し、リジッドボディを吹き飛ばす
		if (snowballSize >= transform.localScale.x * 0.4f)
		{
			// Reached only when the ball size is at least 0.4 × this body's scale: a scale-2 body
			// ignores balls below 0.8.
			Vector3 shotVec = shotDir;
			if (SingletonMonoBehaviour<SettingManager>.Instance.EnableIndividualDifficulty)
			{
				// Knock-back strength lerps between the lose and win rates by VictoryRate.
				shotVec *= Mathf.Lerp(BlowPowerRateWhenPlayerLose, BlowPowerRateWhenPlayerWin, SingletonMonoBehaviour<ScoreManager>.Instance.VictoryRate);
			}
			rigid.AddForce(shotVec, ForceMode.Acceleration);
            OnJumping?.Invoke(shotVec);
            SingletonMonoBehaviour<PoolManager>.Instance.blowEffectPool.Rent().Play(1.6f, SingletonMonoBehaviour<PoolManager>.Instance.blowEffectPool, transform);

			//吹き飛ばされた場合リジッドボディに紐づけているスノーボールを破棄し、プレイヤーの空中状態に遷移
			if (heldBall != null)
			{
				//スノーボールを手放す
				var destroyBall = heldBall;
				// Cleared before Crash so the held-ball check in OnDestroyOwnsBall no longer
				// matches this ball. The replacement below waits 1.5 s.
				heldBall = null;
				//スノーボールを破棄
				destroyBall.Crash();
				//新しいスノーボールを作る
				MakeSnowBall(0, 1.5f);
			}

			// Sets kill credit and restarts distance tracking from this point.
			this.lastBlowPlayer = blowPlayer;
            blowPlayerForBlowingDistance = blowPlayer;
            BlowedPoint = transform.position;
            prevBlowedDistance = 0;
        }
	}

    public void Destroy()
    {
        // Resolves to Unity's Object.Destroy, removing the whole object rather than this
        // component.
        Destroy(gameObject);
    }



	/// <summary>
	/// プレイヤーが弾へ接触した（弾から入射した）ことを通知するSender
	/// </summary>
	public void HitSnowballToSnowball()
	{
		//通知実行
		OnHitSnowballToSnowball?.Invoke();
	}

	/// <summary>
	/// プレイヤーがプレイヤーへ接触した（プレイヤーから入射した）ことを通知するSender
	/// </summary>
	public void HitSnowballToEnemy()
	{
		//通知実行
		OnHitSnowballToPlayer?.Invoke();
	}
}
