/*
 * Highlights one image in a row of level tabs and titles it. count is set from the image array in
 * Awake and is read by callers to wrap indices.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LevelFiles : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI titleText;

    [SerializeField]
    private Image[] filesImages;

    [SerializeField]
    private Color activeColor;

    [SerializeField]
    private Color inactiveColor;

    [SerializeField]
    private RectTransform glowTransform;

    [SerializeField]
    private GameObject panel;

    [HideInInspector]
    public int count;

    private void Awake()
    {
        count = filesImages.Length;
    }

    /// <summary>
    /// The matching image gets the active color, the glow and the title; all others turn inactive.
    /// An index outside 0..count-1 greys every image and leaves the title and glow unchanged.
    /// </summary>
    public void SetFile(int index, string title)
    {
        for (int i = 0; i < count; ++i)
        {
            if (index == i)
            {
                filesImages[i].color = activeColor;
                glowTransform.position = filesImages[i].rectTransform.position;
                titleText.text = title;
            }
            else
            {
                filesImages[i].color = inactiveColor;
            }
        }
    }
}
