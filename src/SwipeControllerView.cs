/*
 * Points an on-screen arrow along the input's Direction each frame.
 */
using UnityEngine;

public class SwipeControllerView : MonoBehaviour { 

    [SerializeField]
    private ISnowBallInput input;
    [SerializeField]
    private RectTransform arrawRig;
    [SerializeField]
    private RectTransform arraw;

    void Update()
    {
        Vector3 dir = input.Direction;
        // The angle is taken in the XZ plane, so Direction (0,0,1) gives 90 degrees and length 1
        // places the arrow at half the rig's width.
        float angle = Mathf.Atan2(dir.z, dir.x) * Mathf.Rad2Deg;
        float offset = dir.magnitude * arrawRig.rect.width * 0.5f;

        // With no input, the arrow is centered and faces 90 degrees.
        if(dir.magnitude <= 0)
        {
            angle = 90;
            offset = 0;
        }

        arrawRig.rotation = Quaternion.Euler(0, 0, angle);
        arraw.localPosition = new Vector3(offset, 0, 0);
    }
}
