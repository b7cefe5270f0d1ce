/*
 * Sets a canvas's sorting order from a root value plus a per-canvas offset and, when flagged,
 * anchors its RectTransform to the device safe area. Nothing runs on its own: callers must invoke
 * UpdateCanvasProperty.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(Canvas))]
[RequireComponent(typeof(RectTransform))]
public class CanvasPropertyOverrider : MonoBehaviour
{
    public int additionalSortingOrder;

    public bool isSafeCanvas = true;

    public void UpdateCanvasProperty(int rootSortingOrder)
    {
        var canvas = GetComponent<Canvas>();
        var rectTransform = GetComponent<RectTransform>();

        var safeArea = Screen.safeArea;
        var safeAreaSize = new Vector2(Screen.width, Screen.height);

        if (isSafeCanvas)
        {
            var anchorMin = new Vector2();
            // Anchors are fractions of the full screen. A 1125-pixel-wide screen with safe area x
            // = 44 gives anchorMin.x of about 0.039.
            anchorMin.x = safeArea.x / safeAreaSize.x;
            anchorMin.y = safeArea.y / safeAreaSize.y;

            var anchorMax = new Vector2();
            anchorMax.x = (safeArea.x + safeArea.width) / safeAreaSize.x;
            anchorMax.y = (safeArea.y + safeArea.height) / safeAreaSize.y;

            rectTransform.anchorMin = anchorMin;
            rectTransform.anchorMax = anchorMax;
        }

        // This runs even when isSafeCanvas is false. For example, root 10 plus offset 2 gives
        // order 12.
        canvas.sortingOrder = rootSortingOrder + additionalSortingOrder;
    }
}
