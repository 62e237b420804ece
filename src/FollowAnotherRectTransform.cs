/*
 * Copies another RectTransform's anchoredPosition and sizeDelta onto this object one frame after
 * Start, in edit mode as well; calling Setup again copies them again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class FollowAnotherRectTransform : MonoBehaviour
{
    [SerializeField]
    private RectTransform otherRectTransform;

    private IEnumerator Start()
	{
        yield return null;
        this.Setup();
    }

    public RectTransform Setup()
	{
        RectTransform rectTransform = this.GetComponent<RectTransform>();
        // With no RectTransform here nothing is copied and null is returned.
        if (rectTransform != null)
		{
            rectTransform.anchoredPosition = this.otherRectTransform.anchoredPosition;
            rectTransform.sizeDelta = this.otherRectTransform.sizeDelta;
        }
        return rectTransform;
    }

}
