/*
 * Snaps a horizontally scrolling panel so the element nearest a center marker ends up centered,
 * and shrinks that marker as elements move off it. Init must run after scrollElements is filled;
 * it measures the spacing from the first two elements and requests a scroll to the selected index.
 * Each Update measures every element's distance to the center, then glides toward a requested
 * target until within 5 units, or, when not dragging, toward the nearest element.
 * GetSelectedElement reports the target while that scroll is in progress, otherwise the nearest
 * element.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollRectSnap : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{

    public RectTransform panel;//To hold the ScrollPanel
    public RectTransform[] scrollElements;//Holds all the different screens
    public RectTransform center;//Center to compare the distance for each screen

    public float[] distance;//All the distance between the screens and the center
    
    public float snappingSpeed = 10f;

    bool dragging = false;//Will be true, while we drag the panel
    int scrollElementsDistance;//Will hold the distance between the buttons
    int minButtonNum;//To hold the number of the button, with smallest distance to center
    int scrollElementsLength;
    private int targetRect = -1;
    private bool scrollingToTarget;
    private Vector2 centerStartSizeDelta;
    private ScrollRect scrollRect;

    
    public void Init(int selectedRect) {
        scrollRect = GetComponent<ScrollRect>();
        scrollElementsLength = scrollElements.Length;
        distance = new float[scrollElementsLength];
        // Needs at least two evenly spaced elements; the int cast truncates the gap, so 250.7
        // becomes 250.
        scrollElementsDistance = (int)Mathf.Abs(scrollElements[1].anchoredPosition.x - scrollElements[0].anchoredPosition.x);

        ScrollToTargetRect(selectedRect);
        // This is the full size restored when an element sits exactly on the center.
        centerStartSizeDelta = center.sizeDelta;
    }


    public void ScrollToTargetRect(int target) {
        targetRect = target;
        scrollingToTarget = true;
    }

    void Update()
    {

        for (int i = 0; i < scrollElements.Length; i++)
        {

            distance[i] = Mathf.Abs(center.position.x - scrollElements[i].position.x);
        }

        if (scrollingToTarget) {
            // Negating the element's anchored x gives the panel offset that moves that element to
            // the panel's origin.
            LerpToScrollElement(-scrollElements[targetRect].anchoredPosition.x);
            if (distance[targetRect] < 5)
            {
                scrollingToTarget = false;
            }
        }

        float minDistance = Mathf.Min(distance);

        // On a tie the last matching index wins, since later matches overwrite minButtonNum.
        for (int a = 0; a < scrollElements.Length; a++) {
            if (minDistance == distance[a])
            {

                minButtonNum = a;

            }
        }

        if (!dragging && !scrollingToTarget)
        {
            LerpToScrollElement(-scrollElements[minButtonNum].anchoredPosition.x);
        }

        // Fast flings over 300 units per second hide the marker completely.
        if (Mathf.Abs(scrollRect.velocity.x) > 300) {
            center.sizeDelta = Vector2.zero;
        }
        else if (minDistance == 0) {
            center.sizeDelta = centerStartSizeDelta;
        } else {
            // Example: a gap of 200 and nearest distance 50 give 1 - 100/200 = 0.5, so the marker
            // eases toward half size; at 100 or more it reaches zero.
            float sizeFactor = Mathf.Clamp(1 - (2 * minDistance / scrollElementsDistance), 0, 1);
            center.sizeDelta = new Vector2(Mathf.Lerp(center.sizeDelta.x, centerStartSizeDelta.x * sizeFactor, 10 * snappingSpeed * Time.deltaTime),
                                Mathf.Lerp(center.sizeDelta.y, centerStartSizeDelta.y * sizeFactor, 10 * snappingSpeed * Time.deltaTime));
        }

    }


    void LerpToScrollElement(float position)
    {

        // Each frame moves a fraction deltaTime × snappingSpeed of the remaining gap, so motion
        // eases out; at speed 10 and 60 fps that is about a sixth per frame.
        float newX = Mathf.Lerp(panel.anchoredPosition.x, position, Time.deltaTime * snappingSpeed);
        Vector2 newPosition = new Vector2(newX, panel.anchoredPosition.y);

        panel.anchoredPosition = newPosition;

    }

    public void OnBeginDrag(PointerEventData data) {
        dragging = true;
    }

    public void OnEndDrag(PointerEventData data) {
        dragging = false;
    }

    public int GetSelectedElement() {
        if (scrollingToTarget) {
            return targetRect;
        }
        return minButtonNum;
    }
}
