/*
 * Pooled particle effect that returns itself to its pool after a set lifetime. Play restarts each
 * particle system, resets the timer, and stores the pool and an optional transform to follow.
 * Update then advances the timer, copies the target's position, and returns the object once the
 * timer exceeds deleteTime. On the first enable it also subscribes to the Title state start, so
 * any effect still active then goes back to its pool.
 */
using UnityEngine;
using UniRx;

public class ParticleForPool : MonoBehaviour
{
    private ComponentPool<ParticleForPool> pool;
    public ParticleSystem[] particles;

    private Transform target;
    private float time;
    private float deleteTime;
    bool isFirstStart = true;

    void OnEnable()
    {
        // Pooled objects are enabled many times, and this flag keeps the Title subscription from
        // being added again on each reuse.
        if (isFirstStart)
        {
            isFirstStart = false;
            // An empty first slot falls back to the ParticleSystem on this same object.
            if (particles[0] == null)
            {
                particles[0] = GetComponent<ParticleSystem>();
            }
            StateManager.Title.OnStart
                .Subscribe(a =>
                {
                    if (pool != null && gameObject.activeSelf) pool.Return(this);
                });
        }


    }

    void Update()
    {
        if (time > deleteTime)
        {
            // Without a pool, the effect is never returned and keeps running Update.
            if (pool != null) pool.Return(this);
        }

        time += Time.deltaTime;

        if (target != null)
        {
            this.transform.position = target.transform.position;
        }
    }

    /// <summary>
    ///  再生する
    /// </summary>
    /// <param name="deleteTime">エフェクトが再生終了したと判断する時間</param>
    /// <param name="pool">poolObjectを一緒に渡してあげる</param>
    public void Play(float deleteTime, ComponentPool<ParticleForPool> pool, Transform target)
    {
        if (particles[0] == null)
        {
            particles[0] = GetComponent<ParticleSystem>();
        }
        time = 0;
        this.deleteTime = deleteTime;
        this.pool = pool;
        this.target = target;
        foreach (var particle in particles)
        {
            // Stopping first makes Play restart a system that is still running from an earlier
            // use.
            particle.Stop();
            particle.Play();
        }
    }
}
