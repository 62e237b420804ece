using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Swaps the image to a blurred-border material while the post-process border is on, and back when
/// it turns off.
/// </summary>
public class UIBorderBlurredImage : MonoBehaviour
{
    //PUBLIC

    //PROTECTED
    //NA

    //PRIVATE
    [SerializeField] private Image image = null;
    private Material originalMaterial = null;

    //=================================================================================================================================
    //EVENTS
    //=================================================================================================================================
    // EVENTS START

    //  OnEnable
    private void OnEnable()
    {
        // Stored on the first enable only, so a later enable while blurred keeps the true original
        // to restore and to base the blurred material on.
        if (originalMaterial == null) originalMaterial = image.material;

        UnityStandardAssets.ImageEffects.PostProcessBorder.OnEnablePostProcessBorder += OnEnablePostProcessBorder;
    }

    //  OnDisable
    private void OnDisable()
    {
        UnityStandardAssets.ImageEffects.PostProcessBorder.OnEnablePostProcessBorder -= OnEnablePostProcessBorder;
    }

    // EVENTS END

    //=================================================================================================================================
    // ASK START
    public void OnEnablePostProcessBorder(bool isActive)
    {
        if(isActive == false)
        {
            RemoveBlurredImageMaterial();
            return;
        }

        GetBlurredImageMaterial();
        // The texture is set after the material is assigned.
        BorderBlurredImageManager.SetTexture();
    }
    // ASK END

    //=================================================================================================================================
    // FUNCTIONS START

    //  GetBlurredImageMaterial
    private void GetBlurredImageMaterial()
    {
        image.material = BorderBlurredImageManager.GetMaterial(originalMaterial);
    }

    //  RemoveBlurredImageMaterial
    private void RemoveBlurredImageMaterial()
    {
        image.material = originalMaterial;
        BorderBlurredImageManager.ClearMaterial();
    }

    // FUNCTIONS END
}
