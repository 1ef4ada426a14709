/*
 * Plays a two-step fly-in for a spawned star, then raises OnComplete and destroys the star's
 * GameObject. The star first jumps to the start point and eases out over 0.35 s to a random point
 * within startCircleDistance of it. It then moves to the goal in 0.25 s. Play works in world space
 * and PlayLocal in local space.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class StarAnimation : MonoBehaviour
{
    /// <summary>
    /// This is the radius of the scatter disc. insideUnitCircle is scaled by it, so the default of
    /// 100 gives offsets of up to 100 units in x and y, with z unchanged.
    /// </summary>
    [SerializeField] float startCircleDistance = 100;


    public event Action OnComplete;
    /// <summary>
    /// Start and goal are world positions; both tweens move the world position.
    /// </summary>
    public void Play(Vector3 start, Vector3 goal)
    {
        transform.position = start;
        Vector2 randomPos = UnityEngine.Random.insideUnitCircle * startCircleDistance;

        transform.DOMove(start + new Vector3(randomPos.x, randomPos.y), 0.35f)
            .SetEase(Ease.OutQuint)
            .OnComplete(() =>
            {
                transform.DOMove(goal, 0.25f)
                .OnComplete(() =>
                {
                    // Listeners run before Destroy, while the star still exists. Each Play call
                    // therefore ends with exactly one notification and removes the object.
                    OnComplete?.Invoke();
                    Destroy(this.gameObject);
                });
            });
    }
    public void PlayLocal(Vector3 start, Vector3 goal)
    {
        transform.localPosition = start;
        Vector2 randomPos = UnityEngine.Random.insideUnitCircle * startCircleDistance;

        // SetRelative makes the random vector an offset from the current local position. For
        // example, start (10,0,0) with a random (30,-40) moves the star to (40,-40,0).
        transform.DOLocalMove(new Vector3(randomPos.x, randomPos.y), 0.35f)
            .SetRelative()
            .SetEase(Ease.OutQuint)
            .OnComplete(() =>
            {
                transform.DOLocalMove(goal, 0.25f)
                .OnComplete(() =>
                {
                    OnComplete?.Invoke();
                    Destroy(this.gameObject);
                });
            });
    }


}
