/*
 * Sizes the bar to a 0–1 fraction of its parent's size and shows an optional text label beside it.
 * The fraction is applied along whichever axis the bar's pivot sits on an edge of. It also runs in
 * edit mode.
 */
using UnityEngine;
using UnityEngine.UI;

namespace HyperCasual.UI 
{
    [ExecuteInEditMode]
    public class Gauge : MonoBehaviour
    {
	    [SerializeField]
	    [Range(0.0f, 1.0f)]
	    private float ratio = 1f;

	    [SerializeField]
	    private RectTransform bar = default;

	    [SerializeField]
	    private Text label = default;

	    private RectTransform _parent = default;
	    /// <summary>
	    /// Caches the bar's parent as a RectTransform the first time it is read. Call UpdateParent
	    /// after reparenting the bar so the next read looks the parent up again.
	    /// </summary>
	    private RectTransform parent
	    {
		    get
		    {
			    if(_parent == null && bar != null && bar.parent != null)
			    {
				    _parent = bar.parent as RectTransform;
			    }
			    return _parent;
		    }
	    }

	    public void UpdateParent()
	    {
		    _parent = null;
	    }

	    public float GetRatio()
	    {
		    return ratio;
	    }

	    public void SetRatio(float ratio)
	    {
		    this.ratio = Mathf.Clamp01(ratio);
		    if (bar == null)
		    {
			    return;
		    }

		    Vector2 size = this.parent.GetSize();
		    var edge = bar.GetHorizontalPivot();
		    // Width takes precedence. A bar pivoted on its left or right edge gets the parent
		    // width times the ratio, for example 200 × 0.25 = 50. A pivot centred on both axes
		    // stores the ratio but resizes nothing.
		    if (edge == UIExtensions.HorizontalEdge.Left ||
		        edge == UIExtensions.HorizontalEdge.Right)
		    {
			    bar.SetDeltaWidth(size.x * this.ratio);
			    return;
		    }

		    var vEdge = bar.GetVerticalPivot();
		    if (vEdge == UIExtensions.VerticalEdge.Top ||
		        vEdge == UIExtensions.VerticalEdge.Bottom)
		    {
			    bar.SetDeltaHeight(size.y * this.ratio);
		    }
	    }

	    public void SetLabel(string text)
	    {
		    if (label == null) return;

			label.text = text;
	    }
    }
}
