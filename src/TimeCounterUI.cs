/*
 * Elapsed-time display that adds scaled frame time while count is true and writes minutes and
 * seconds as two-digit text. For example, 125.4 s shows "02 : 05".
 */
using System.Text;
using UnityEngine;
using TMPro;

public class TimeCounterUI : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI text = default;

    [HideInInspector]
    public bool count = default;

    private float timer = default;
    private int secondes = default;
    private int minutes = default;

    private StringBuilder stringBuilder = default;

    private void Awake()
    {
        stringBuilder = new StringBuilder();
        timer = 0f;
        secondes = 0;
        minutes = 0;
    }

    private void Update()
    {
        if (!count) return;
        timer += Time.deltaTime;
        secondes = Mathf.FloorToInt(timer % 60);
        minutes = Mathf.FloorToInt(timer / 60);
        stringBuilder.Length = 0;
        // string.Format returns "00" unchanged, used as a two-digit zero-padded format; minutes
        // past 99 print with more digits.
        stringBuilder.Append(minutes.ToString(string.Format("00", 0)));
        stringBuilder.Append(" : ");
        stringBuilder.Append(secondes.ToString(string.Format("00", 0)));
        text.text = stringBuilder.ToString();
    }
}
