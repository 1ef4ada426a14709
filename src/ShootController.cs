/*
 * During the Game state, each frame checks for release of the primary mouse button or touch and
 * makes this object's BallHolderController shoot.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;

[RequireComponent(typeof(BallHolderController))]
public class ShootController : MonoBehaviour
{
    [SerializeField]
    private BallHolderController player;

    // Start is called before the first frame update
    void Start()
    {
        // Replaces any inspector value with the sibling component that RequireComponent
        // guarantees.
        player = GetComponent<BallHolderController>();
        StateManager.Game.OnUpdate.Subscribe(_ =>
        {
            if (Input.GetMouseButtonUp(0))
            {
                player.Shoot();
            }

        }).AddTo(this);
    }
}
