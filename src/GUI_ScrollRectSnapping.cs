/*
 * Eases a ScrollRect to evenly spaced item positions along one axis. It maps an item index to a
 * normalised scroll value and smooths toward that value in Update until it is within 0.0001.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class GUI_ScrollRectSnapping : MonoBehaviour
{
	public enum SnappingDirection
	{
		vertical,
		horizontal
	}

	public SnappingDirection snappingDirection;

	public int itemsCount;

	private ScrollRect scrollRectComp;

	private float CurScroll = 1f;

	private float TargetScroll = 1f;

	private float curScrollVelocity;

	private bool snapping;

	private int curItem;

	private void Start()
	{
		scrollRectComp = GetComponent<ScrollRect>();
		if (snappingDirection == SnappingDirection.horizontal)
		{
			float initScroll = 0;
			TargetScroll = initScroll;
			CurScroll = initScroll;
			scrollRectComp.horizontalNormalizedPosition = initScroll;
		}
		else
		{
			// Vertical scrolling starts at 1, the top; horizontal scrolling starts at 0, the left.
			float initScroll = 1;
			TargetScroll = initScroll;
			CurScroll = initScroll;
			scrollRectComp.verticalNormalizedPosition = initScroll;
		}
	}

	// Move to item with itemIndex
	public void MoveToItem(int itemIndex)
	{
		curItem = itemIndex;
		if (snappingDirection == SnappingDirection.horizontal)
		{
			// Index / (itemsCount - 1): with 5 items, item 2 gives 0.5; a single item stays at the start.
			TargetScroll = (float)itemIndex / Mathf.Max(1f, itemsCount - 1);
		}
		else
		{
			// A vertical normalised position of 1 is the top, hence the inversion: with 5 items,
			// item 1 gives 0.75.
			TargetScroll = 1 - (float)itemIndex / Mathf.Max(1f, itemsCount - 1);
		}
		snapping = true;
	}

	// Move to item with itemIndex instantly
	public void MoveToItemInstantly(int itemIndex)
	{
		curItem = itemIndex;
		if (snappingDirection == SnappingDirection.horizontal)
		{
			float scroll = (float)itemIndex / Mathf.Max(1f, itemsCount - 1);
			TargetScroll = scroll;
			CurScroll = scroll;
		}
		else
		{
			float scroll = 1 - (float)itemIndex / Mathf.Max(1f, itemsCount - 1);
			TargetScroll = scroll;
			CurScroll = scroll;
		}
		// Snapping stays on so the next Update writes the new value to the ScrollRect.
		snapping = true;
	}

	public void MoveToNextItem()
	{
		curItem++;
		// Past the last item it wraps to item 0.
		if (curItem >= itemsCount)
		{
			curItem = 0;
		}
		MoveToItem(curItem);
	}

	private void Update()
	{
		if (snapping)
		{
			// SmoothDamp uses a 0.2 s smooth time on scaled time.
			CurScroll = Mathf.SmoothDamp(CurScroll, TargetScroll, ref curScrollVelocity, 0.2f);
			if (snappingDirection == SnappingDirection.horizontal)
			{
				scrollRectComp.horizontalNormalizedPosition = CurScroll;
			}
			else
			{
				scrollRectComp.verticalNormalizedPosition = CurScroll;
			}
			if (Mathf.Abs(CurScroll - TargetScroll) < 0.0001f)
			{
				snapping = false;
			}
		}
	}
}
