/*
 * Stretches a panel's anchors over a screen rectangle and reapplies them whenever Update sees the
 * rectangle change. GetSafeArea returns the whole screen, so the anchors come out 0 to 1 and are
 * refreshed after a resolution change.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetCanvasBounds : MonoBehaviour
{
    public RectTransform canvas;
    public RectTransform panel;
    /// <summary>
    /// Zero-sized at start, so the first Update applies the area.
    /// </summary>
    Rect lastSafeArea = new Rect(0, 0, 0, 0);

    private Rect GetSafeArea()
    {
        float x = 0;
        float y = 0;
        float width = Screen.width;
        float height = Screen.height;

        return new Rect(x, y, width, height);
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    void ApplySafeArea(Rect area)
    {
        // For STANDERD the canvas scaler matches width only.
        if (GameManager.Instance.ResolutionType == ResolutionType.STANDERD)
        {
            gameObject.GetComponent<CanvasScaler>().matchWidthOrHeight = 0;
        }

        var anchorMin = area.position;
        var anchorMax = area.position + area.size;

        // Normalizes by screen size, so a full-screen area gives anchors 0 to 1.
        anchorMin.x /= Screen.width;
        anchorMin.y /= Screen.height;
        anchorMax.x /= Screen.width;
        anchorMax.y /= Screen.height;

        panel.anchorMin = anchorMin;
        panel.anchorMax = anchorMax;

        lastSafeArea = area;
    }

    // Update is called once per frame
    void Update()
    {
        Rect safeArea = GetSafeArea();

        if (safeArea != lastSafeArea)
        {
            ApplySafeArea(safeArea);
        }
    }
}
