/*
 * Gives a character model its wheel trails and body colour. RegisterController parents the model
 * under a BallHolderController and hooks that controller's events. At each CountDown start the
 * model rents one pooled trail per anchor. A jump casts the trails off and rents new ones, a
 * landing lengthens them, death casts them off without replacing them, and a kill rescales their
 * width. The trails list is the state these handlers share.
 */
using System;
using UniRx;
using UniRx.Triggers;
using System.Collections.Generic;
using UnityEngine;

public class Model : MonoBehaviour
{
    [SerializeField] float trailWidth = 0.1f;
    [SerializeField] List<Transform> trailAnchors;
    [SerializeField] int bodyMaterialIndex;
    BallHolderController controller;
    List<TrailForPool> trails = new();

    /// <summary>
    /// CountDown subscription, disposed in OnDestroy.
    /// </summary>
    IDisposable rxEvent;
    /// <summary>
    /// Kept in a field so the destroy handler removes the same delegate that was added.
    /// </summary>
    Action<int, BallHolderController> onKillPlayer;


    public void SetColor(Color color)
    {
        // A negative index means there is no body material to tint, so the call does nothing.
        if (bodyMaterialIndex >= 0)
        {
            GetComponent<Renderer>().materials[bodyMaterialIndex].color = color;
        }
    }

    public Color GetColor()
    {
        // A negative index falls back to the first material, or to black when there is no
        // Renderer.
        if (bodyMaterialIndex < 0)
        {
            Renderer rend = GetComponent<Renderer>();
            if (rend == null)
            {
                return Color.black;
            }
            return rend.materials[0].color;
        }
        else
        {
            return GetComponent<Renderer>().materials[bodyMaterialIndex].color;
        }
    }

    public void RegisterController(BallHolderController controller)
    {
        this.controller = controller;
        transform.SetParent(controller.transform, false);

        controller.OnJumping += CastOffTrail;
        controller.OnLanding += ReactiveTrail;
        controller.OnDead += returnAllTrail;

        // Unhooks every controller event when this model is destroyed, so the controller stops
        // calling into it.
        gameObject.OnDestroyAsObservable()
            .Subscribe(a =>
            {
                controller.OnJumping -= CastOffTrail;
                controller.OnLanding -= ReactiveTrail;
                controller.OnDead -= returnAllTrail;
                controller.OnKillPlayer -= onKillPlayer;
            });

        controller.OnKillPlayer += onKillPlayer = (a, b) =>
        {
            foreach (TrailForPool trail in trails)
            {
                // Width follows the controller's x scale: a trailWidth of 0.1 at scale 3 gives
                // 0.3.
                trail.startWidth = trailWidth * controller.transform.localScale.x;
            }
        };

        rxEvent = StateManager.CountDown.OnStart
            .Subscribe(a =>
            {
                SetTrail();
            });
    }

    void SetTrail()
    {
        foreach (var anchor in trailAnchors)
        {
            TrailForPool trail = PoolManager.Instance.wheelTrailPool.Rent();

            trail.transform.position = anchor.position;
            trail.Init(0, anchor, PoolManager.Instance.wheelTrailPool);
            trail.startWidth = trailWidth * controller?.transform.localScale.x ?? 1;
            trails.Add(trail);
        }
    }

    void CastOffTrail(Vector3 blowDir)
    {
        foreach (TrailForPool trail in trails)
        {
            trail.CastOffTrail(6f);
        }
        // Cast-off trails leave the list, so later handlers touch only the freshly rented ones.
        trails.Clear();
        SetTrail();
    }

    void returnAllTrail()
    {
        foreach (TrailForPool trail in trails)
        {
            trail.CastOffTrail(6f);
        }
        trails.Clear();
    }

    void ReactiveTrail()
    {
        foreach (TrailForPool trail in trails)
        {
            trail.time = 5f;
        }
    }

    void OnDestroy()
    {
        // Casts off any trails still held before the model goes away.
        returnAllTrail();
        rxEvent?.Dispose();
    }
}
