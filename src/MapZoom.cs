/*
 * Zooms a UI map by scaling its transform on scroll input. Each child of the markers transform is
 * scaled the opposite way, so markers shrink as the map grows. Every limit is measured against the
 * map scale captured in Awake. The map stays between that scale and maxZoomMap times it, and
 * markers stay between minZoomMark times it and that scale. A second, frame-based step moves
 * scales by lerping toward a step offset instead.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MapZoom : MonoBehaviour, IScrollHandler
{
    [SerializeField] private float zoomSpeed = 0.1f;
    public ScrollRect scrollRect;

    [SerializeField] float maxZoomMap = 10;
    [SerializeField] float minZoomMark = 0.2f;

    [HideInInspector] public Vector3 initialScale;

    [SerializeField] Transform markers;

    bool _increase = true;

    [SerializeField] float step = 4;

    bool _doZoom;

    void Awake()
    {
        // Captured once before any zoom. Every clamp is relative to it, so it must be the unzoomed
        // scale.
        initialScale = transform.localScale;
    }

    public void OnScroll(PointerEventData eventData)
    {
        // Each scroll step changes scale by scrollDelta.y times zoomSpeed on every axis; 1 × 0.1
        // adds 0.1.
        Vector3 scaleAmount = Vector3.one * (eventData.scrollDelta.y * zoomSpeed);
        Vector3 desiredScale = transform.localScale + scaleAmount;
        desiredScale = ClampDesiredScale(desiredScale, maxZoomMap);

        transform.localScale = desiredScale;

        foreach (Transform marker in markers)
        {
            // Markers move a fifth as far and in the opposite direction, so a map change of +0.1
            // gives markers −0.02.
            Vector3 desiredScaleMarker = marker.localScale - scaleAmount / 5;
            // Marker bounds come from the map's initial scale, not from each marker's own starting
            // scale.
            marker.localScale = ClampDesiredScale(desiredScaleMarker, minZoomMark, false);
        }
    }

    /// <summary>
    /// For zooming in, desiredScale is clamped between initialScale and zoomLimit times initialScale.
    /// </summary>
    private Vector3 ClampDesiredScale(Vector3 desiredScale, float zoomLimit, bool zoomIn = true)
    {
        if(zoomIn)
        {
            desiredScale = Vector3.Max(initialScale, desiredScale);
            desiredScale = Vector3.Min(initialScale * zoomLimit, desiredScale);
        }
        else
        {
            // Here the limit is a lower bound below initialScale, so a 0.2 limit with initial
            // scale 1 keeps values within 0.2..1.
            desiredScale = Vector3.Min(initialScale, desiredScale);
            desiredScale = Vector3.Max(initialScale * zoomLimit, desiredScale);
        }
        return desiredScale; 
    }

    void ChangeScaleMobile(bool increase)
    {
        // Only the x component is tested, and against maxZoomMap as an absolute scale rather than
        // a multiple of initialScale.
        if (increase && transform.localScale.x < maxZoomMap)
        {
            // Lerping by zoomSpeed × deltaTime moves only a small part of step per frame, e.g. 0.1
            // × 0.016 ≈ 0.0016 of 4.
            transform.localScale = Vector3.Lerp(transform.localScale, transform.localScale + Vector3.one * step, zoomSpeed * Time.deltaTime);
            //цикл для обратного увеличению камеры уменьшения иконок.
            foreach (Transform marker in markers)
            {
                if (marker.localScale.x > minZoomMark)
                {
                    marker.localScale = Vector3.Lerp(marker.localScale, marker.localScale - Vector3.one * step / 5, zoomSpeed * Time.deltaTime);
                }
            }
        }
        else if (!increase && transform.localScale.x > initialScale.x)
        {
            transform.localScale = Vector3.Lerp(transform.localScale, transform.localScale - Vector3.one * step, zoomSpeed * Time.deltaTime);

            // цикл для обратного уменьшению камеры увеличения иконок.
            foreach (Transform marker in markers)
            {
                // Markers grow back only while their x scale is below the map's initial x scale.
                if (marker.localScale.x < initialScale.x)
                {
                    marker.localScale = Vector3.Lerp(marker.localScale, marker.localScale + Vector3.one * step / 5, zoomSpeed * Time.deltaTime);
                }
            }
        }
    }
}
