/*
 * Keeps the sibling GraphicRaycaster enabled only while UIInput reports the mouse as active,
 * checking on enable and on each OnEnableGraphicRaycasters event.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof(GraphicRaycaster))]
public class GraphicRaycasterEnabler : MonoBehaviour
{
    private GraphicRaycaster graphicRaycaster;


    private void Awake()
    {
        this.graphicRaycaster = this.GetComponent<GraphicRaycaster>();
    }

    private void OnEnable()
	{
        UIInput.OnEnableGraphicRaycasters += this.EnableGraphicsRaycaster;
        // Applies the current state at once instead of waiting for the next event.
        this.EnableGraphicsRaycaster();
    }

    private void OnDisable()
	{
        UIInput.OnEnableGraphicRaycasters -= this.EnableGraphicsRaycaster;
    }

    private void EnableGraphicsRaycaster()
	{
        this.graphicRaycaster.enabled = UIInput.mouseIsActive;
    }
}
