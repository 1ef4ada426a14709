/*
 * Turns this object to face the swipe direction on every frame of countdown and play, and resets
 * it to a 135° yaw when the title starts.
 */
using System;
using UniRx;
using UnityEngine;

public class InputDirector : MonoBehaviour
{
    [SerializeField] private Transform target;
    [SerializeField] private SwipeController input;

    private void Start()
    {
        //	雪だるまが前に存在する向きでスワイプを開始する
        StateManager.Title.OnStart.Subscribe(_ =>
        {
            transform.rotation = Quaternion.Euler(0f, 135f, 0f);
        });

        Observable
            .Merge(StateManager.CountDown.OnUpdate, StateManager.Game.OnUpdate)
            .Subscribe(_ =>
            {
                transform.LookAt(transform.position + input.Direction);
            });
    }
}
