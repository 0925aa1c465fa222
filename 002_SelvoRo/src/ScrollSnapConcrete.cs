/*
 * Snaps a ScrollRect's content to the nearest of a list of anchored positions when a drag ends,
 * moving it with a coroutine that interpolates over snapTime or jumps at once. Awake may append a
 * tablet end position, then jumps to the start position. ScrollToPos moves by index and ignores
 * out-of-range indexes. lastScrollPositionValue is written only when a snap completes, and it lets
 * OnEndDrag see that a drag would return to the same position so it can switch to the next nearest
 * one.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

/// <summary>
/// Script that will snap a scroll view to discrete positions based on its current position.
/// </summary>
[RequireComponent(typeof(ScrollRect))]
public class ScrollSnapConcrete : MonoBehaviour, IEndDragHandler, IBeginDragHandler, IDragHandler {
    [SerializeField] private List<Vector2> snapPositions;
    [SerializeField] private int startPositionId;
    [SerializeField] private Vector2 endPositionForTablets;
    [SerializeField] private float snapSensetivity = 1.0f;
    [SerializeField] private float snapTime;
    [SerializeField] private bool hasExternalContent;
    [SerializeField] private bool hasMultipleStartPositions;

    private ScrollRect scroll;
    private Coroutine snapCoroutine;
    private RectTransform rectTransform;
    private Vector2 lastScrollPositionValue;

    public List<Vector2> SnapPositions => snapPositions;

    void Awake() {
        scroll = GetComponent<ScrollRect>();
        rectTransform = GetComponent<RectTransform>();
        // The entry is appended last, so it becomes the entry whose y OnEndDrag uses as the upper
        // bound. A 1536 by 2048 portrait screen (ratio 1.33) adds it, and a 1080 by 1920 one
        // (ratio 1.78) does not.
        if ((float)Screen.height/Screen.width < 1.7) {
            snapPositions.Add(endPositionForTablets);
        }
        if (!hasMultipleStartPositions) {
            // startPositionId must be a valid index into the list here, or the indexer throws.
            ScrollValueChanged(snapPositions[startPositionId]);
        }
    }

    void Update() {
        if (hasExternalContent) {
            rectTransform.anchoredPosition = scroll.content.anchoredPosition;
        }
    }

    /// <summary>
    /// Method for navigating to arbitrary snap position
    /// </summary>
    /// <param name="pos">Position number</param>
    /// <param name="isInstant">Does need some snap animation or not</param>
    public void ScrollToPos(int pos, bool isInstant = true) {
        if (pos >= 0 && pos < SnapPositions.Count) {
            var nearestPosition = snapPositions[pos];
            if (isInstant) {
                ScrollValueChanged(nearestPosition);
            }
            else {
                RunScroll(nearestPosition, false);
            }
        }
    }
    
    /// <summary>
    /// Method for getting back to start position
    /// </summary>
    public void ScrollToStartPos() {
        ScrollToPos(startPositionId);
    }

    public void OnBeginDrag(PointerEventData eventData) {
        // A snap stopped here never writes lastScrollPositionValue.
        if (snapCoroutine != null) StopCoroutine(snapCoroutine);
    }

    public void OnDrag(PointerEventData eventData) { }

    public void OnEndDrag(PointerEventData eventData) {
        if (snapPositions.Count == 0) {
            return;
        }
        
        // Keys sort by distance, so the first two keys are the nearest and second nearest
        // distances. Add throws if two positions are exactly as far away.
        var currentScrollDistance = new SortedDictionary<float, Vector2>();
        foreach (var snapPosition in snapPositions) {
            var distance = Vector2.Distance(scroll.content.anchoredPosition, snapPosition);
            currentScrollDistance.Add(distance, snapPosition);
        }

        var nearestPosition = (Vector3) snapPositions
            .OrderBy(p => Vector3.Distance(p, scroll.content.anchoredPosition))
            .FirstOrDefault();

        if (nearestPosition.y == lastScrollPositionValue.y && snapPositions.Count > 1) {
            float minDistance = currentScrollDistance.ElementAt(0).Key;
            float secondNearestDistance = currentScrollDistance.ElementAt(1).Key;
            // This is reached only when the nearest y equals the last snapped y. With
            // snapSensetivity 1 the test can't hold, because the minimum never exceeds the second
            // distance. With 2, distances 60 and 100 give 60 > 50, so the content goes to the
            // second nearest, but only if the content's y lies strictly between the first and last
            // positions' y.
            if (minDistance > secondNearestDistance / snapSensetivity &&
                scroll.content.anchoredPosition.y > snapPositions[0].y && 
                scroll.content.anchoredPosition.y < snapPositions[snapPositions.Count-1].y) {
                nearestPosition = currentScrollDistance.GetSafe(secondNearestDistance, Vector2.zero);
            }
        }

        RunScroll(nearestPosition, false);
    }
    
    private void RunScroll(Vector2 nearestPosition, bool isInstant) {
        // A snap still running would fight the new one over the content position.
        if (snapCoroutine != null) StopCoroutine(snapCoroutine);
        snapCoroutine = StartCoroutine(SnapRoutine(nearestPosition, isInstant ? 0f : snapTime));
    }

    public void SetScrollAnchorPosition(int positionNumber, Vector2 anchorPosition) {
        snapPositions[positionNumber] = anchorPosition;
    }

    private void ScrollValueChanged(Vector2 pos) {
        var nearestPosition = (Vector3) pos;
        // A zero position means: go to whichever snap position is nearest the content now.
        if (pos == Vector2.zero) {
            nearestPosition = (Vector3) snapPositions
                .OrderBy(p => Vector3.Distance(p, scroll.content.anchoredPosition))
                .FirstOrDefault();
        }
        RunScroll(nearestPosition, true);
    }

    private IEnumerator SnapRoutine(Vector2 pos, float time) {
        var startPosition = scroll.content.anchoredPosition;
        float t = time;
        // t/time falls from 1 toward 0, moving the content from the start to pos. snapTime 0.3
        // with 0.1 s frames gives 1, about 0.67, about 0.33, then the exact assignment below. A
        // time of 0 skips the loop.
        while (t > 0) {
            scroll.content.anchoredPosition = Vector2.Lerp(pos, startPosition, t / time);
            t -= Time.deltaTime;
            yield return null;
        }

        scroll.content.anchoredPosition = pos;
        lastScrollPositionValue = scroll.content.anchoredPosition;
        snapCoroutine = null;
    }
}
