/*
 * Moves a pooled snowball that follows its holder's anchor, grows as it rolls along
 * AccelDirection, and spins its child model to match its travel. Collisions decide what happens
 * next: against another snowball it breaks or bounces, against a player other than its owner it
 * knocks that player back and reports to the owner, and in the dead area it crashes. Crash plays a
 * pooled effect, resets the transform and returns the ball to the pool. Init is what sets the
 * owner, anchor and size and resets the physics.
 */
using UnityEngine;
using System;
using UniRx;
using DG.Tweening;

public class SnowBall : MonoBehaviour
{
    public float SizeUpRatio { get; set; }
    public Vector3 AccelDirection { get; set; } = new Vector3();
    [SerializeField] private float speed = 0.28f;
    public float Size { get; set; }

    [SerializeField] Transform mainCamera = default;
    [SerializeField] Transform modelTransform = default;
    public Transform HolderAnchor;

    public BallHolderController owner { get; private set; }

    private Vector3 prevPos;

    private Rigidbody rigid;

    private bool isInited;

    private void OnEnable()
    {
        // OnEnable runs each time the pooled ball is reactivated, but the title-start subscription
        // is registered only once per instance. On title start, any active ball goes back to the
        // pool.
        if (!isInited)
        {
            isInited = true;
            StateManager.Title.OnStart.Subscribe(a => {

                if (gameObject.activeSelf)
                {
                    transform.position = Vector3.zero;
                    transform.rotation = Quaternion.identity;
                    PoolManager.Instance.snowballPool.Return(this);
                }
            });
        }

        // Resetting prevPos keeps the first roll after reuse from spinning across the old
        // position.
        this.prevPos = transform.position;
        AccelDirection = Vector3.zero;
    }

    private void FixedUpdate()
    {
        // Rolling runs before the model rotation so RollModel sees this step's movement against
        // prevPos.
        UpdateRolling();
        RollModel();
    }

    public void Init(BallHolderController owner, Transform anchor, float size)
    {
        this.owner = owner;
        Move(anchor);
        this.prevPos = anchor.position;
        Size = size;
        transform.localScale = Vector3.one * size;
        HolderAnchor = anchor;

        // The rigidbody is cached on the first Init. Velocities are zeroed and gravity turned off
        // so a reused ball starts still and pinned to its anchor.
        if(rigid == null)
        {
            rigid = GetComponent<Rigidbody>();
        }

        rigid.velocity = Vector3.zero;
        rigid.angularVelocity = Vector3.zero;
        transform.rotation = Quaternion.identity;
        rigid.useGravity = false;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("SnowBall"))
        {

            OnHitSnowBall(collision.gameObject.GetComponent<SnowBall>(), collision);
        }
        else if (collision.gameObject.CompareTag("Player"))
        {
            OnHitPlayer(Size, collision.gameObject);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("DeadArea"))
        {
            OnExitField();
        }
    }


    public void Move(Transform holder)
    {
        transform.position = holder.position;
        transform.rotation = holder.rotation;
    }

    private void UpdateRolling()
    {
        // prevPos is captured before any move, so both following the anchor and accelerating count
        // toward the roll. Only the acceleration step feeds growth: with magnitude 1 and speed
        // 0.28, the ball moves 0.28 units per fixed step.
        prevPos = transform.position;
        if (HolderAnchor != null)
        {
            Move(HolderAnchor);
        }

        if (AccelDirection.magnitude > 0)
        {
            Vector3 nextPos = transform.position + AccelDirection * speed;
            Vector3 diff = nextPos - transform.position;

            transform.position = nextPos;

            UpdateSize(diff.magnitude);
        }
    }

    public void UpdateSize(float distance)
    {
        // Growth shrinks as the ball gets bigger. With ratio 1 and distance 0.28, size 0.9 gains
        // 0.28 while size 1.9 gains 0.14.
        Size += SizeUpRatio * distance / (Size + 0.1f);
        transform.localScale = new Vector3(Size, Size, Size);
    }

    private void RollModel()
    {
        Vector3 diff = transform.position - prevPos;
        // The axis is perpendicular to the motion in the horizontal plane. The angle is 140 times
        // distance divided by Size in degrees, so bigger balls spin slower and a still ball does
        // not turn.
        Vector3 axis = Vector3.Cross(Vector3.up, diff.normalized);

        modelTransform.Rotate(axis, diff.magnitude * 140f/Size, Space.World);
    }

    private void OnHitSnowBall(SnowBall otherBall, Collision collision)
    {
        // スノーボール同士が当たったとき
        if (SettingManager.Instance.EnableSnowballBounce)
        {
            // With bounce on, this ball breaks when the other ball is more than 1.5 times its
            // size. When neither ratio exceeds 1.5 the ball bounces, and when this ball is over
            // 1.5 times larger nothing happens. Example: 1 against 1.6 breaks, 1 against 1.2
            // bounces.
            float diameterRatioEffect = 1.5f;
            if ((otherBall.Size / this.Size) > diameterRatioEffect)
            {
                AttackedDirectlyBySnowball();
            }
            else if (!((this.Size / otherBall.Size) > diameterRatioEffect))
            {
                Bound(collision);
            }
        } else
        {
            // Without bounce this ball survives only when it is more than 0.2 larger than the
            // other ball.
            float maxCollideDiameterDifference = 0.2f;
            float sizeDiff = this.Size - otherBall.Size;
            if (sizeDiff < -maxCollideDiameterDifference)
            {
                AttackedDirectlyBySnowball();
            }
            else if (!(sizeDiff > maxCollideDiameterDifference))
            {
                AttackedDirectlyBySnowball();
            }
        }
    }

    private void OnHitPlayer(float size, GameObject player)
    {
        // スノーボールがプレイヤーに当たったとき
        if (player == null || owner == null)
        {
            Crash();
            return;
        }

        if (player != owner.gameObject)
        {
            // The push points from 0.5 ahead of the ball to the player. Its height is set to 0.7
            // times the summed horizontal parts, then it is scaled by 750 and by (1 + size). A
            // flat direction (1,0,0) with size 1 gives (1500, 1050, 0).
            var blown = player.transform.position - (this.transform.position + this.transform.forward * 0.5f);
            blown = blown.normalized;
            blown.y = Mathf.Abs(blown.x) + Mathf.Abs(blown.z);
            blown.y *= 0.7f;

            blown *= 750;
            var force = (1 + size) * blown;

            var hit = player.GetComponent<BallHolderController>();

            hit.OnHitBySnowBall(force, Size, owner);
            owner.HitSnowballToEnemy();
            Crash();
        }
    }

    private void OnExitField()
    {
        // スノーボールが場外に落ちたとき
        Crash();
    }

    public void AttackedDirectlyBySnowball()
    {
        // スノーボールに直接攻撃されて壊れるとき
        if (owner != null)
        {
            owner.OnDestroyOwnsBall(this);
        }

        Crash();
    }

    public void Crash()
    {
        // クラッシュエフェクトの生成処理
        var crashEffect = PoolManager.Instance.crashEffectPool.Rent();
        // The effect sits at the first child's position, pulled one unit toward the camera, at 30%
        // of the ball's scale.
        crashEffect.transform.position = this.transform.GetChild(0).position
                                    - this.mainCamera.transform.forward;
        crashEffect.transform.localScale = transform.localScale * 0.3f;
        crashEffect.Play(0.7f, PoolManager.Instance.crashEffectPool, null);

        transform.position = Vector3.zero;

        // スノーボールのプール返却処理
        transform.rotation = Quaternion.identity;

        PoolManager.Instance.snowballPool.Return(this);

        owner?.OnDestroyOwnsBall(this);
        owner = null;
    }

    public void Bound(Collision collision)
    {
        // The ball is pushed back along the horizontal relative velocity with an upward part of
        // 1.3. A nearly still ball adopts that direction before its acceleration is reflected off
        // the contact normal.
        var reflexDirection = -collision.relativeVelocity;
        reflexDirection.y = 0;
        reflexDirection = reflexDirection.normalized;
        reflexDirection.y = 1.3f;

        rigid.AddForce(reflexDirection * 400, ForceMode.Acceleration);

        if (AccelDirection.magnitude < 0.1f)
        {
            AccelDirection = reflexDirection;
        }

        rigid.useGravity = true;
        AccelDirection = Vector3.Reflect(AccelDirection, collision.contacts[0].normal);

        // Releasing both the owner and the anchor lets the ball fly free under gravity instead of
        // snapping back to its holder.
        owner?.OnDestroyOwnsBall(this);
        HolderAnchor = null;

        var brokenEffect = PoolManager.Instance.crashEffectPool.Rent();

        brokenEffect.transform.position = this.transform.GetChild(0).position
                                    - mainCamera.transform.forward * this.transform.localScale.x;
        brokenEffect.transform.localScale = transform.localScale * 0.3f;
        brokenEffect.Play(0.7f, PoolManager.Instance.crashEffectPool, null);
    }
}
