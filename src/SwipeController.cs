/*
 * Turns mouse or touch drags into a movement direction on the ground plane. Each frame it measures
 * the pointer's screen delta and maps screen y to world z. It then adds the delta, scaled by
 * sensitivity, to the inherited Direction. Releasing the button resets Direction to zero.
 */
using UnityEngine;

public class SwipeController : ISnowBallInput
{
    [SerializeField] float sensitivity = 0.01f;
    private Vector3 prevPos;
    private Vector3 currentPos;

    private void Update()
    {
        UpdateMousePosition();
        UpdateController();
    }

    private void UpdateMousePosition()
    {
        bool mouseDown = Input.GetMouseButtonDown(0);
        bool mousePressed = Input.GetMouseButton(0);
        bool mouseUp = Input.GetMouseButtonUp(0);

        if (mouseDown)
        {
            // On the press frame GetMouseButton is also true, so both branches run and the first
            // delta is zero.
            prevPos = currentPos = Input.mousePosition;
        }

        if (mousePressed)
        {
            prevPos = currentPos;
            currentPos = Input.mousePosition;
        }

        if (mouseUp)
        {
            prevPos = currentPos;
            Direction = Vector3.zero;
        }
    }

    private void UpdateController()
    {
        Vector3 vec = currentPos - prevPos;
        // Screen-up becomes world forward. For example, a 50 px right, 20 px up move gives
        // (50,0,20) * 0.01 = (0.5,0,0.2) added to Direction.
        vec.z = vec.y;
        vec.y = 0;
        Direction += vec * sensitivity;
    }
}
