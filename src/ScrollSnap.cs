/*
 * A ScrollRect that snaps to evenly spaced pages once a drag ends. InitPages sets the normalized
 * step between pages. OnEndDrag picks the nearest page, biased by drag velocity horizontally, and
 * Update then eases toward it until it is close enough to lock and report the page.
 * SetPagePosition jumps straight to a page without easing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class ScrollSnap : ScrollRect
{
	public Transform contentParent;

	public int horizontalPages = 3;
	public int verticalPages = 3;
	public int hOffset = 0;

	public int hIndex { get; private set; }
	public int vIndex { get; private set; }

	private Vector2 targetPosition;
	private float hPerPage;
	private float vPerPage;

	public event Action OnStartDrag;
	public event Action<int> OnFinishDrag;
	public event Action<int> OnFinishSnap;
	public void InitPages(int xPages, int yPages)
	{
		// Step in normalized position between adjacent pages: with 3 pages, page 1 sits at 0.5. A
		// single page keeps a step of 1, so its only page sits at 0.
		hPerPage = 1f / Mathf.Max(xPages - 1, 1);
		vPerPage = 1f / Mathf.Max(yPages - 1, 1);
		horizontalPages = xPages;
		verticalPages = yPages;
		targetPosition = GetSnapPosition();
	}
	public void SetPagePosition(int xPage, int yPage)
	{
		// Sets the indices before the forced Update so that targetPosition is recomputed from the
		// new page immediately rather than on the next frame.
		normalizedPosition = new Vector2(xPage * hPerPage, yPage * vPerPage);
		hIndex = xPage;
		vIndex = yPage;
		forcePositionUpdate = true;
		Update();
	}

	private bool snapping;
	public float smooth = 10f;
	public bool forcePositionUpdate = false;
	void Update()
	{
		if (snapping)
		{
			// Exponential easing: each frame covers a share of the remaining distance set by
			// smooth × deltaTime, so it slows as it nears the target.
			normalizedPosition = Vector2.Lerp(normalizedPosition, targetPosition, smooth * Time.deltaTime);
			// The distance threshold ends the easing, which would otherwise approach the target
			// without ever reaching it.
			if (Vector2.Distance(normalizedPosition, targetPosition) < 0.0009f)
			{
				normalizedPosition = targetPosition;
				int index = Mathf.RoundToInt(normalizedPosition.x / hPerPage);
				OnFinishSnap?.Invoke(Mathf.Clamp(index, 0, horizontalPages - 1));
				snapping = false;
			}
		}
		if (forcePositionUpdate)
		{
			forcePositionUpdate = false;
			targetPosition = GetSnapPosition();
		}
	}

	public override void OnBeginDrag(PointerEventData eventData)
	{
		base.OnBeginDrag(eventData);
		// Stops any snap in progress so easing does not fight the user's drag.
		snapping = false;
		OnStartDrag?.Invoke();
	}

	public override void OnEndDrag(PointerEventData eventData)
	{
		base.OnEndDrag(eventData);
		UpdateIndex();
		targetPosition = GetSnapPosition();
		snapping = true;
		// Reports the page being snapped to before the easing starts; OnFinishSnap fires when the
		// easing completes.
		OnFinishDrag?.Invoke(Mathf.RoundToInt(targetPosition.x / hPerPage));
	}

	private void UpdateIndex()
	{
		int hIndex = -1, vIndex = -1;
		if (horizontal && horizontalPages > 0)
		{
			// The velocity term favors the page in the swipe's direction: with 3 pages, position
			// 0.2 gives 0.4, which rounds to 0, but a velocity of −500 adds 0.35 and selects page
			// 1.
			hIndex = Mathf.RoundToInt(normalizedPosition.x / hPerPage - velocity.x * 0.0007f);
			hIndex = this.hIndex = Mathf.Clamp(hIndex, 0, horizontalPages - 1);
		}
		if (vertical && verticalPages > 0)
		{
			vIndex = Mathf.RoundToInt(normalizedPosition.y / vPerPage);
			vIndex = this.vIndex = Mathf.Clamp(vIndex, 0, verticalPages - 1);
		}
	}

	/// <summary>
	/// Axes that are not scrollable, or have no pages, keep their current coordinate, so snapping
	/// moves only the active axes.
	/// </summary>
	private Vector2 GetSnapPosition()
	{
		float x;
		if (horizontal && horizontalPages > 0)
		{
			x = hIndex * hPerPage;
		}
		else
		{
			x = normalizedPosition.x;
		}
		float y;
		if (vertical && verticalPages > 0)
		{
			y = vIndex * vPerPage;
		}
		else
		{
			y = normalizedPosition.y;
		}
		return new Vector2(x, y);
	}
}
