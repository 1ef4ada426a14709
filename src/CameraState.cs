/*
 * Switches the camera between fixed title and in-game poses as the game state changes, handing
 * follow duty to a CameraRig. Awake applies the title pose. On CountDown the rig targets the
 * player, the game pose is applied and shifted, and the rig is enabled. Title, Success and
 * LosePlayer disable the rig, and Result may retarget it at the last player who hit this one.
 */
using UnityEngine;
using UniRx;
using HyperCasual;

/// <summary>
/// カメラの状態管理
/// </summary>
public class CameraState : MonoBehaviour
{
    /// <summary>
    /// カメラ設定のシリアライズ可能クラス
    /// </summary>
    [System.Serializable]
    class CameraSetting
    {
        public Vector3 position;
        public Vector3 rotation;
        public float FieldOfView;
    }

    /// <summary>
    /// カメラが対象とするプレイヤー
    /// </summary>
    [SerializeField] private BallHolderController Player;

    /// <summary>
    /// カメラ
    /// </summary>
    [SerializeField] new private Camera camera;

    /// <summary>
    /// カメラリグ
    /// </summary>
    [SerializeField] private CameraRig cameraRig;

    /// <summary>
    /// タイトル状態でのカメラ設定
    /// </summary>
    [SerializeField] private CameraSetting InTitleSetting;

    /// <summary>
    /// ゲーム状態でのカメラ設定
    /// </summary>
    [SerializeField] private CameraSetting InGameSetting;

    /// <summary>
    /// 設定外部依存の変数↓
    /// </summary>
    private bool isKillCamMode => SingletonMonoBehaviour<SettingManager>.Instance.EnableKillCameraResult && SingletonMonoBehaviour<ScoreManager>.Instance.playerOrder >= 2;

    /// <summary>
    /// カメラ状態の初期化
    /// stateterは初期状態は認識されないため、初期化時刻をセットアップ
    /// </summary>
    private void Awake()
    {
        //ゲーム開始時刻にはカメラはタイトルモードの設定となる
        ChangeTitleState();
    }
    private void Start()
    {
        cameraRig.enabled = false;
        //タイトルフェーズへの遷移時にはタイトル用カメラ設定へ
        StateManager.Title
            .OnStart
            .Subscribe(a => {
                cameraRig.enabled = false;
                ChangeTitleState();
            });
        //カウントダウンフェーズ
        StateManager.CountDown
            .OnStart
            .Subscribe(a => {
                // The target is set first because ChangeGameState shifts the rig by its target's
                // position.
                cameraRig.ChangeTarget(Player.transform);
                ChangeGameState();
                cameraRig.enabled = true;
            });
        //リザルトフェーズ（勝利者用）
        StateManager.Success
            .OnStart
            .Subscribe(a => {
                //勝利者側の独自カメラ演出などを行う場合はこのタイミングで何らかの処理へ入ることを想定
                cameraRig.enabled = false;
            });
        //リザルトフェーズ（プレイヤー敗北用）
        StateManager.LosePlayer
            .OnStart
            .Subscribe(a => {
                //第二掛け独自カメラ演出などを行う場合はこのタイミングで何らかの処理へ入ることを想定
                cameraRig.enabled = false;
            });

        StateManager.Result
            .OnStart
            .Subscribe(a => {
                var lastBlowPlayer = Player.lastBlowPlayer;
                // Kill cam runs only with the setting on, playerOrder 2 or more, and a last hitter
                // still alive.
                if (!isKillCamMode || lastBlowPlayer == null || lastBlowPlayer.isDead) return;
                cameraRig.enabled = true;
                cameraRig.ChangeTarget(lastBlowPlayer.transform);
                // The rig follows that hitter until its death turns the rig off.
                lastBlowPlayer.OnDead += () =>
                {
                    cameraRig.enabled = false;
                };
            });
    }

    private int index = -1;

    /// <summary>
    /// ゲーム中設定へのカメラ状態の切り替え
    /// </summary>
    public void ChangeGameState()
    {
        // index 1 means game pose, 2 title, -1 none. A repeat call does nothing, so
        // ShiftToTargetPos, which adds to the position, is not applied twice.
        if (index != 1)
        {
            index = 1;
            ChangeState(InGameSetting);
            cameraRig.ShiftToTargetPos();
        }
    }

    /// <summary>
    /// タイトル設定へのカメラ状態の切り替え
    /// </summary>
    public void ChangeTitleState()
    {
        if (index != 2)
        {
            index = 2;
            cameraRig.enabled = false;
            ChangeState(InTitleSetting);
        }
    }

    /// <summary>
    /// 引数指定の状態へ遷移
    /// </summary>
    /// <param name="setting">指定の状態</param>
    private void ChangeState(CameraSetting setting)
    {
        camera.transform.position = setting.position;
        // Rotation is given as Euler angles in degrees.
        camera.transform.rotation = Quaternion.Euler(setting.rotation);
        camera.fieldOfView = setting.FieldOfView;
    }
}
