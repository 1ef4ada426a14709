/*
 * Drives the local player's BallHolderController through the game's states. Awake subscribes to
 * the state streams. Matching assigns the rank and a fallback random name. CountDown places the
 * player at its spawn point facing the arena origin and turns physics on. Game forwards fixed
 * updates, and Back resets the pose and freezes physics again. Awake also hooks player events to
 * vibrations and to the knockout effect, and ChangeSkin swaps the model bound to the player.
 */
using UnityEngine;
using UniRx;
using HyperCasual;
using HyperCasual.Vibration;

[RequireComponent(typeof(BallHolderController))]
public class PlayerStateController : SingletonMonoBehaviour<PlayerStateController>
{
    BallHolderController player;
    Model skinModel;

    void Awake()
    {
        player = GetComponent<BallHolderController>();
        // The body stays kinematic until CountDown, so physics does not move it during menus and
        // matching.
        player.GetComponent<Rigidbody>().isKinematic = true;

        StateManager.Matching.OnStart
            .Subscribe(a =>
            {
                player.Rank = ScoreManager.Instance.Rank;

                if (string.IsNullOrEmpty(player.PlayerName))
                {
                    // With int arguments, Random.Range excludes the upper bound, giving names from
                    // Player 1 to Player 999.
                    player.PlayerName = $"Player {UnityEngine.Random.Range(1, 1000)}";
                }

            });

        StateManager.CountDown.OnStart
            .Subscribe(a =>
            {
                Transform trans = GameRuleController.Instance.SpawnPointForPlayer;
                // カメラの注視点を算出
                var lookAtRot = Mathf.Atan2(0 - trans.position.x, 0 - trans.position.z) * Mathf.Rad2Deg;

                // Reparenting puts the player under the game rule controller's transform during
                // play.
                this.transform.SetParent(GameRuleController.Instance.transform);

                player.GetComponent<Rigidbody>().isKinematic = false;
                player.initAttitude(trans.position, Quaternion.Euler(0, lookAtRot, 0));

                player.SetSnowBall();

                // Win and lose sensitivity both take the base value, so only the blow power rates
                // taken from settings differ between the two cases.
                player.MoveSensitivityWhenPlayerLose = player._MoveSensitivity;
                player.MoveSensitivityWhenPlayerWin = player._MoveSensitivity;
                player.BlowPowerRateWhenPlayerLose = SettingManager.Instance.PlayersBlowPowerRateWhenPlayerLose;
                player.BlowPowerRateWhenPlayerWin = SettingManager.Instance.PlayersBlowPowerRateWhenPlayerWin;
            });

        StateManager.Game.OnFixedUpdate
            .Subscribe(a =>
            {
                player._FixedUpdate();
            });


        StateManager.Result.OnEnd
            .Subscribe(a =>
            {
            });

        StateManager.Back.OnEnd
            .Subscribe(a =>
            {
                player.initAttitude();
                player.GetComponent<Rigidbody>().isKinematic = true;
            });


        // アクションを設定する
        player.OnJumping += (Vector3 dir) =>
        {
            float s = dir.magnitude;

            // Vibration strength follows jump strength. A magnitude of 3200 gives heavy, 2000
            // gives medium, and 1500 or less gives light.
            if (s > 3000)
            {
                VibrationManager.Instance.Vibrate(VibrationManager.VibrationType.ImpactHeavy);
            }
            else if (s > 1500)
            {
                VibrationManager.Instance.Vibrate(VibrationManager.VibrationType.ImpactMedium);
            }
            else
            {
                VibrationManager.Instance.Vibrate(VibrationManager.VibrationType.ImpactLight);
            }
        };
        player.OnHitSnowballToPlayer += () =>
        {
            VibrationManager.Instance.Vibrate(VibrationManager.VibrationType.ImpactHeavy);
        };
        player.OnHitSnowballToSnowball += () =>
        {
            VibrationManager.Instance.Vibrate(VibrationManager.VibrationType.ImpactLight);
        };
        player.OnDead += () =>
        {
            VibrationManager.Instance.Vibrate(VibrationManager.VibrationType.NotificationFailure);
        };

        player.OnKillPlayer += (count, enemy) =>
        {
            this.SpawnKnockoutEffect(enemy.transform);
        };

    }

    public void ChangeSkin(Model newModel)
    {
        // The previous skin's GameObject is destroyed before the new one is registered, so only
        // the newest model stays bound to the player.
        if (skinModel != null)
        {
            Destroy(skinModel.gameObject);
        }

        skinModel = newModel;
        skinModel.RegisterController(player);
    }

    public void SpawnKnockoutEffect(Transform enemy)
    {
        if (SettingManager.Instance.EnableKnockoutEffect)
        {
            // The effect appears where the enemy was knocked out and turns to face the player.
            var effect = PoolManager.Instance.knockOutEffectPool.Rent();
            effect.transform.position = enemy.position;
            effect.transform.LookAt(this.player.transform.position);
            // Passing no follow target keeps the effect fixed in place, and the same pool receives
            // it back after 4 seconds.
            effect.Play(4f, PoolManager.Instance.knockOutEffectPool, null);
        }
    }

}
