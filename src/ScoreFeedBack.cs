/*
 * Floating score popup. A ScoreFeedBackObject carries the text, target scale and hold time. Each
 * time the object is enabled it pops up to that scale, waits, fades out and deactivates itself,
 * while Update moves it up 100 units per second. Initialize must run before the first enable,
 * because the animation uses the cached transform and base colour. All timing uses scaled time.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public struct ScoreFeedBackObject
{
    public string Score;
    public float Size;
    public float Duration;

    public ScoreFeedBackObject(string score, float size, float duration)
    {
        Score = score;
        Size = size;
        Duration = duration;
    }
}

public class ScoreFeedBack : MonoBehaviour
{
    [HideInInspector]
    public ScoreFeedBackObject scoreFeedBackObject;
    [HideInInspector]
    public RectTransform trsf;

    [SerializeField]
    private TextMeshProUGUI text = default;

    private Color color;


    public void Initialize()
    {
        trsf = GetComponent<RectTransform>();
        color = text.color;
    }

    private void OnEnable()
    {
        StartCoroutine(AnimCoroutine());
    }

    private void Update()
    {
        Vector3 pos = trsf.localPosition;
        pos.y += Time.deltaTime * 100;
        trsf.localPosition = pos;
    }

    private IEnumerator AnimCoroutine()
    {
        text.text = scoreFeedBackObject.Score;
        text.color = color;
        trsf.localScale = new Vector3(0, 0, 0);
        float value = 0;
        // Scale eases in over 0.15 s by smoothstep times Size: with Size 2 the midpoint scale is
        // 1.
        while (value <= 1)
        {
            float x = value * value * (3 - 2 * value) * scoreFeedBackObject.Size;
            trsf.localScale = new Vector3(x, x, x);
            value += Time.deltaTime / 0.15f;
            yield return null;
        }
        value = 0;
        while(value <= scoreFeedBackObject.Duration)
        {
            value += Time.deltaTime;
            yield return null;
        }
        // The fade starts from alpha 0.5 rather than the text's own alpha and drops 4 per second,
        // so it lasts about 0.125 s.
        value = 0.5f;
        while (value >= 0)
        {
            text.color = new Color(color.r, color.g, color.b, value);
            value -= Time.deltaTime / 0.25f;
            yield return null;
        }

        gameObject.SetActive(false);
    }
}
