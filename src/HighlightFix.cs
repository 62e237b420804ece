/*
 * Makes hovering select the Selectable, and clears its hover state on deselect, so the highlight
 * follows selection only.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Selectable))]
public class HighlightFix : MonoBehaviour, IPointerEnterHandler, IDeselectHandler
{
    private Selectable selectable;


	private void Awake()
	{
        this.selectable = this.GetComponent<Selectable>();
	}

	public void OnPointerEnter(PointerEventData eventData)
    {
        // Skipped while the EventSystem is already in the middle of a selection, where a nested
        // SetSelectedGameObject is refused.
        if (!EventSystem.current.alreadySelecting)
        {
            EventSystem.current.SetSelectedGameObject(this.gameObject);
        }
    }

    public void OnDeselect(BaseEventData eventData)
    {
        this.selectable.OnPointerExit(null);
    }
}
