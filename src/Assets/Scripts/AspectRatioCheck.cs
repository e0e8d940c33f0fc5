/*
 * Matches the camera aspect to the screen. Very tall screens (width/height below 0.5) get a wider
 * orthographic view. Screens near 4:3 get a tablet size adjustment and a 1536x2048 canvas
 * reference resolution.
 */
using UnityEngine;
using UnityEngine.UI;

// Adjust aspect based on the device

public class AspectRatioCheck : MonoBehaviour {

    public static AspectRatioCheck Instance;

    public CanvasScaler canvas;

    public bool isIPhoneX;
    public bool isTablet;

    public float orthoGraphicAdjustment;

    public float iPhoneUIAdjustment;
    public float tabletAdjustment;

	void Awake ()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

	// Use this for initialization
	void Start ()
    {
        ResetAspectRatio();
	}
	
    /// <summary>
    /// Adjustments are added to the current orthographicSize, so each call shifts it again.
    /// </summary>
    internal void ResetAspectRatio()
    {
        float aspect = (float)Screen.width / Screen.height;

        GetComponent<Camera>().aspect = aspect;

        if (aspect < 0.5)
        {
            isIPhoneX = true;
            GetComponent<Camera>().orthographicSize += orthoGraphicAdjustment;
        }

        // Rounding to two decimals catches near-4:3 screens, e.g. 1536x2048 and 1080x1440 both
        // give 0.75.
        if (Mathf.Round(aspect * 100f) / 100f == 0.75f)
        {
            isTablet = true;
            GetComponent<Camera>().orthographicSize += tabletAdjustment;
            GetComponent<Camera>().orthographicSize -= orthoGraphicAdjustment;
            canvas.referenceResolution = new Vector2(1536, 2048);
        }
    }
}
