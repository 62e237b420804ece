/*
 * Shows the latest, lowest, highest and averaged frame rate in four text fields, fed by the
 * PerformanceMonitoring.OnFpsUpdate event it listens to while enabled. Min and max restart on
 * every enable, and one StringBuilder is reused to build all four strings.
 */
using UnityEngine;
using TMPro;
using System.Text;

public class FpsDisplay : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI        fpsText = null;
    [SerializeField]
    private TextMeshProUGUI        minText = null;
    [SerializeField]
    private TextMeshProUGUI        maxText = null;
    [SerializeField]
    private TextMeshProUGUI        moyText = null;

    private float                   min;
    private float                   max;

    private StringBuilder           stringBuilder;


    private void Awake()
    {
        stringBuilder = new StringBuilder();
    }

    private void OnEnable()
    {
        // Starting at MaxValue and zero makes the first rounded sample become both the min and the
        // max.
        min = float.MaxValue;
        max = 0f;

        PerformanceMonitoring.OnFpsUpdate += OnFpsUpdate;
    }

    private void OnDisable()
    {
        PerformanceMonitoring.OnFpsUpdate -= OnFpsUpdate;
    }

    private void OnFpsUpdate(float fps, float fpsMoy)
    {
        // Rounding comes before the min and max checks, so both track whole numbers; for example,
        // a sample of 59.6 counts as 60.
        fps = Mathf.Round(fps);

        if (fps < min)
            min = fps;
        if (fps > max)
            max = fps;

        // Setting Length to zero empties the reused builder without making a new one.
        stringBuilder.Length = 0;
        stringBuilder.Append("FPS = ");
        stringBuilder.Append(fps);
        fpsText.text = stringBuilder.ToString();

        stringBuilder.Length = 0;
        stringBuilder.Append("Min = ");
        stringBuilder.Append(min);
        minText.text = stringBuilder.ToString();

        stringBuilder.Length = 0;
        stringBuilder.Append("Max = ");
        stringBuilder.Append(max);
        maxText.text = stringBuilder.ToString();

        stringBuilder.Length = 0;
        stringBuilder.Append("Moy = ");
        stringBuilder.Append(Mathf.Round(fpsMoy));
        moyText.text = stringBuilder.ToString();
    }
}
