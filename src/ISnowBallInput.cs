/*
 * Stores an input direction; the setter rescales any vector longer than 1 to unit length.
 */
using UnityEngine;

public class ISnowBallInput : MonoBehaviour
{
    private Vector3 direction;

    public virtual Vector3 Direction
    {
        get { return direction; }
        set
        {
            direction = value;
            if (direction.magnitude > 1f)
                direction = direction.normalized;
        }
    }
}
