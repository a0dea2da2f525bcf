/*
 * Sets the height of a top UI strip from the screen shape, choosing one of two heights when
 * enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class TopUIAdaptive : MonoBehaviour
{
    [SerializeField] private RectTransform targetRect;
    [SerializeField] private float needAdaptiveRate = 1.9f;
    [SerializeField] private float needAdaptiveHeight_0;
    [SerializeField] private float needAdaptiveHeight_1;
    [SerializeField] private Vector2 viewSize;
    [SerializeField] private float viewRate;
    // Start is called before the first frame update
    void Start()
    {
    }

    private void OnEnable()
    {
        UpdateRate();
    }

    public void UpdateRate()
    {
        viewSize.x = Camera.main.pixelWidth;
        viewSize.y = Camera.main.pixelHeight;
        // Long side over short side: 2340×1080 gives about 2.17, at least 1.9, so height_1 is
        // used; 1920×1080 gives about 1.78, so height_0 is used.
        viewRate = viewSize.x > viewSize.y ? viewSize.x / viewSize.y : viewSize.y / viewSize.x;
        if (viewRate >= needAdaptiveRate)
        {
            // Inset 0 pins the strip to the parent's top edge with the chosen height.
            targetRect.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 0, needAdaptiveHeight_1);
        }
        else
        {
            targetRect.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 0, needAdaptiveHeight_0);
        }
    }
}
