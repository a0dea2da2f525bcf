/*
 * Loading screen that shows an info line and a progress bar with percentage text. UpdateShow and
 * SetInfo resolve their child references lazily, so they work even if they are called before
 * OnShow.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILoading : UIBase
{
    private Text textInfo;
    private Text textProgress;
    private Slider sliderProgressBar;
    private float currentSliderValue;

    private void InitFind(Transform transform)
    {
        textInfo = transform.Find("textInfo").GetComponent<Text>();
        textProgress = transform.Find("textProgress").GetComponent<Text>();
        sliderProgressBar = transform.Find("sliderProgressBar").GetComponent<Slider>();
    }
    private void Start()
    {

    }

    public override void OnShow(params object[] args)
    {
        InitFind(transform);
    }


    /// <summary>
    /// Shows value/maxValue as a fraction. For example, 3 and 4 give slider 0.75 and the text
    /// "75.00%".
    /// </summary>
    public void UpdateShow(float value, float maxValue)
    {
        if (sliderProgressBar == null)
        {
            InitFind(transform);
        }
        currentSliderValue = value / maxValue;
        // Clamp01 pins a zero maxValue with a positive value (+Infinity) to 1. It passes NaN
        // through unchanged, which is why the following check is needed.
        currentSliderValue = Mathf.Clamp01(currentSliderValue);
        // Catches 0/0, which yields NaN, and shows it as 0 instead.
        if (float.IsNaN(currentSliderValue))
        {
            currentSliderValue = 0;
        }
        sliderProgressBar.value = currentSliderValue;
        textProgress.text = currentSliderValue.ToString("0.00%");
    }

    public void SetInfo(string info)
    {
        if (textInfo == null)
        {
            InitFind(transform);
        }
        textInfo.text = info;
    }
}
