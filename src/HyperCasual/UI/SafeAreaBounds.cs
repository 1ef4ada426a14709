/*
 * Fits this RectTransform's anchors inside Screen.safeArea, converted to fractions of the screen
 * size. The first call records the anchors set in the layout. Every later call restores those
 * anchors before clamping, so repeated calls never shrink the area further.
 */
using UnityEngine;

namespace HyperCasual.UI
{
    /// <summary>
    /// 이 컴포넌트가 붙어 있는 오브젝트의 위치를 노치, 디스플레이 모서리 등 모바일기기의 가려진 부분 등의
    /// 영역을 제외한 부분으로 정해주는 컴포넌트
    /// <remarks>UI배치가 겹치는 것을 방지하고자 사용하였습니다.</remarks>
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class SafeAreaBounds : MonoBehaviour
    {
	    private RectTransform _container = default;
	    private RectTransform container
	    {
		    get
		    {
			    if (!_container)
			    {
				    _container = transform as RectTransform;
			    }

			    return _container;
		    }
	    }

	    /// <summary>
	    /// Both stay null until the first ApplySafeArea call, which fills them with the original
	    /// anchors.
	    /// </summary>
	    private Vector2? anchorMin;
	    private Vector2? anchorMax;

	    private void Start()
	    {
		    ApplySafeArea();
	    }

	    private void OnDestroy()
	    {
	    }

	    private void OnChangeOrientation(DeviceOrientation orientation)
	    {
		    ApplySafeArea();
	    }

	    private void ApplySafeArea()
	    {
		    if (anchorMin != null && anchorMax != null)
		    {
			    container.anchorMin = anchorMin.Value;
			    container.anchorMax = anchorMax.Value;
		    }
		    else
		    {
			    anchorMin = container.anchorMin;
			    anchorMax = container.anchorMax;
		    }

		    Rect safeArea = Screen.safeArea;
		    Vector2 safeLeftBottom = safeArea.position;
		    Vector2 safeRightTop = safeArea.position + safeArea.size;

		    // For example, a safe area from y 132 to y 2340 on a 2400-pixel-high screen gives y
		    // bounds of 0.055 and 0.975.
		    safeLeftBottom.x /= Screen.width;
		    safeLeftBottom.y /= Screen.height;

		    safeRightTop.x /= Screen.width;
		    safeRightTop.y /= Screen.height;
		    
		    // Each anchor component is clamped into the safe range. With the example above,
		    // full-screen anchors (0,0)–(1,1) become (0,0.055)–(1,0.975), while anchors already
		    // inside the range stay as they are.
		    container.anchorMin = new Vector2(Mathf.Clamp(container.anchorMin.x, safeLeftBottom.x, safeRightTop.x), 
			    Mathf.Clamp(container.anchorMin.y, safeLeftBottom.y, safeRightTop.y));

		    container.anchorMax = new Vector2(Mathf.Clamp(container.anchorMax.x, safeLeftBottom.x, safeRightTop.x),
			    Mathf.Clamp(container.anchorMax.y, safeLeftBottom.y, safeRightTop.y));
	    }
    }
}
