/*
 * Keeps the scene matched to the screen: the camera is sized once at start, and each frame the
 * orientation is checked so that the canvas reference resolution's width and height are swapped
 * whenever it flips.
 */
using UnityEngine;
using UnityEngine.UI;

public class GroMoreExample : MonoBehaviour 
{
    [SerializeField] private Camera m_Camera;
    [SerializeField] private Canvas m_Canvas;

    void Start()
    {
        // Half the screen height in hundredths: 1920 pixels gives 9.6, so one world unit covers
        // 100 pixels.
        m_Camera.orthographicSize = Screen.height / 100f / 2f;
    }

    /// <summary>
    /// Starts true, so a landscape start swaps on the first frame.
    /// </summary>
    bool isVerticle = true;
    void Update() 
    {
        if (Screen.width > Screen.height)
        {
            if (isVerticle)
            {
                SwapResolution();
            }
            isVerticle = false;
        }
        else
        {
            if (!isVerticle)
            {
                SwapResolution();
            }
            isVerticle = true;
        }
    }

    void SwapResolution()
    {
        Debug.Log("SwapResolution");
        var cs = m_Canvas.GetComponent<CanvasScaler>();
        var v2 = cs.referenceResolution;
        cs.referenceResolution = new Vector2(v2.y, v2.x);
    }
}
