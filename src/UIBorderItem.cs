/*
 * Border decoration around a UI rectangle. Initialize stores the side and gives every border image
 * the level's border material. SetSize resizes the rectangle and its inner borders. The side value
 * picks which borders show: negative keeps only the right ones, positive only the left, and zero
 * both.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBorderItem : MonoBehaviour
{
    [SerializeField]
    private RectTransform rectTransform = default;
    [SerializeField]
    private RectTransform innerBorderLeft = default;
    [SerializeField]
    private RectTransform innerBorderRight = default;
    [SerializeField]
    private RectTransform outerBorderLeft = default;
    [SerializeField]
    private RectTransform outerBorderRight = default;
    [SerializeField]
    private Image centerImage = default;
    [SerializeField]
    private Image[] borderImages = default;

    [SerializeField]
    private float maxBorderSize = default;

    private int side = default;

    public void Initialize(int _side)
    {
        side = _side;
        var material = GameManager.instance.levelManager.borderMaterial;
        for (int i = 0; i < borderImages.Length; i++)
        {
            borderImages[i].material = material;
        }
    }

    public void SetSize(Vector2 offsetMin, Vector2 offsetMax)
    {
        rectTransform.offsetMin = offsetMin;
        rectTransform.offsetMax = offsetMax;

        // Inner border width is half the rectangle's width capped at maxBorderSize: width 300 with
        // max 40 gives 40, and width 60 gives 30. A width of zero or less returns before resizing
        // and hides the inner borders and centre image.
        float xBorderSize = rectTransform.sizeDelta.x / 2;

        Vector2 innerBorderSize = innerBorderLeft.sizeDelta;
        innerBorderSize.x = Mathf.Min(maxBorderSize, xBorderSize);
        if(innerBorderSize.x <= 0)
        {
            SetBorderActive(false);
            return;
        }
        innerBorderLeft.sizeDelta = innerBorderSize;
        innerBorderRight.sizeDelta = innerBorderSize;
        SetBorderActive(true);
    }

    private void SetBorderActive(bool active)
    {
        if(side < 0)
        {
            innerBorderLeft.gameObject.SetActive(false);
            outerBorderLeft.gameObject.SetActive(false);

            // Outer borders on the shown side stay on even when active is false; only the inner
            // borders and centre image follow it.
            innerBorderRight.gameObject.SetActive(active);
            outerBorderRight.gameObject.SetActive(true);
        }
        else if(side > 0)
        {
            innerBorderLeft.gameObject.SetActive(active);
            outerBorderLeft.gameObject.SetActive(true);

            innerBorderRight.gameObject.SetActive(false);
            outerBorderRight.gameObject.SetActive(false);
        }
        else
        {
            innerBorderLeft.gameObject.SetActive(active);
            outerBorderLeft.gameObject.SetActive(true);

            innerBorderRight.gameObject.SetActive(active);
            outerBorderRight.gameObject.SetActive(true);
        }
        centerImage.enabled = active;
    }
}
