using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Arrow at the screen's edge pointing at an opponent who is off screen.
/// </summary>
public class DirectionGuide : MonoBehaviour
{
    public Camera camera;
    // The arrow image, a child drawn pointing up; hidden while the target is on screen or out.
    [SerializeField] private Image arrow;
    // Distance in pixels kept between the arrow's centre and the screen's edge.
    [SerializeField] private float edgeMargin = 60f;

    private BallHolderController target;

    public void Init(BallHolderController target, Color color)
    {
        this.target = target;
        arrow.color = color;
    }

    public void UpdatePosition()
    {
        if (target == null || target.isDead)
        {
            arrow.gameObject.SetActive(false);
            return;
        }

        Vector3 screenPos = camera.WorldToScreenPoint(target.transform.position);
        bool inFront = screenPos.z > 0;
        if (inFront && screenPos.x >= 0 && screenPos.x <= Screen.width && screenPos.y >= 0 && screenPos.y <= Screen.height)
        {
            arrow.gameObject.SetActive(false);
            return;
        }

        // From the screen's centre toward the target; behind the camera the projection is
        // mirrored, so it is turned back.
        Vector2 center = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
        Vector2 dir = new Vector2(screenPos.x - center.x, screenPos.y - center.y);
        if (!inFront) dir = -dir;

        // Stretched until it meets the nearer edge, less the margin.
        float scaleX = (center.x - edgeMargin) / Mathf.Abs(dir.x);
        float scaleY = (center.y - edgeMargin) / Mathf.Abs(dir.y);
        Vector2 edgePos = center + dir * Mathf.Min(scaleX, scaleY);

        arrow.gameObject.SetActive(true);
        arrow.transform.position = new Vector3(edgePos.x, edgePos.y, 0f);
        arrow.transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90f);
    }
}
