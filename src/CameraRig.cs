using UnityEngine;

/// <summary>
/// カメラの基底制御用クラス
/// </summary>
public class CameraRig : MonoBehaviour
{
    /// <summary>
    /// カメラ調整用のサイズ比
    /// </summary>
    [SerializeField] private float ratioBySize = 1.0f;

    /// <summary>
    /// カメラのターゲットとするプレイヤー
    /// </summary>
    [SerializeField] private Transform Target;

    /// <summary>
    /// ターゲットとの距離
    /// </summary>
    private Vector3 defaultDir;
    private float defaultDistance;

    /// <summary>
    /// カメラのターゲットを変更する
    /// </summary>
    public void ChangeTarget(Transform newTarget)
    {
        Target = newTarget;
    }

    // Start is called before the first frame update
    void Start()
    {
        defaultDir = transform.position - Target.position;
        // With ratioBySize 1 the base distance becomes zero, so the camera sits on the target.
        defaultDistance = defaultDir.magnitude * (1 - ratioBySize);
        defaultDir = defaultDir.normalized;
        currentDistance = defaultDistance;
    }

    //毎フレームサイズの更新による位置調整が行われる
    float currentDistance;
    void Update()
    {
        // Distance grows linearly with target scale; ratio 0.5 and scale 2 give twice the base
        // distance.
        currentDistance = defaultDistance * (1 + ratioBySize * Target.localScale.x);
        transform.position = Target.position + defaultDir * currentDistance; //予め、Startで与えられた位置を保ったまま位置更新
    }

    /// <summary>
    /// カメラの位置をターゲット座標分シフトする
    /// </summary>
    public void ShiftToTargetPos()
    {
        // Adds the target position to the absolute setting position, so the in-game camera setting
        // works as an offset from the player.
        transform.position += Target.position;
    }
}
