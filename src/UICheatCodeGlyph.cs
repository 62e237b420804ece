/*
 * Controls one glyph in the code row. Initialize hides it, sets its sprite and gives its image a
 * random green channel; GlyphAppearCoroutine activates it and fades and scales it in; Animate
 * plays a brief horizontal stretch, restarting it if one is already playing. Two transforms are
 * used: the root for the appear scale and the image transform for the stretch.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UICheatCodeGlyph : MonoBehaviour
{
    //PUBLIC
    //  Methods
    public void Initialize(Sprite srpite)
    {
        gameObject.SetActive(false);

        Color color = image.color;
        // Only green is randomised; red, blue and alpha keep their current values.
        color.g = Random.Range(0.0f, 1.0f);
        image.color = color;

        image.sprite = srpite;
    }

    public void Disable()
    {
        gameObject.SetActive(false);
    }

    public void Animate()
    {
        // Unity cannot start a coroutine on an inactive GameObject, so hidden glyphs skip the
        // animation.
        if(!gameObject.activeInHierarchy)
        {
            return;
        }

        // Stops a stretch already playing so two coroutines do not both write the scale.
        if (animateCoroutine != null)
        {
            StopCoroutine(animateCoroutine);
        }

        animateCoroutine = StartCoroutine(AnimateCoroutine());
    }

    private IEnumerator AnimateCoroutine()
    {
        // Runs about 0.125 s at 8 per second; the cosine eases 0 to 1 and back, so at f = 0.5 the
        // x scale peaks at 3 and at both ends it is 1.
        for (float f = 0.0f; f < 1.0f; f += Time.unscaledDeltaTime * 8.0f)
        {
            float easingX = Mathf.Cos(f * Mathf.PI * 2.0f) * -0.5f + 0.5f;
            Vector3 scale = new Vector3(1.0f + easingX * 2.0f, 1.0f, 1.0f);
            imageTranform.localScale = scale;

            yield return null;
        }

        // The loop stops before f reaches 1, so the scale is reset exactly here.
        imageTranform.localScale = Vector3.one;

        animateCoroutine = null;
    }

    //  GlyphAppearCoroutine
    public IEnumerator GlyphAppearCoroutine(Vector3 startScale)
    {
        // Clears any stretch left from an interrupted animation.
        imageTranform.localScale = Vector3.one;

        Vector3 endScale = new Vector3(1.0f, 1.0f, 1.0f);

        // Fades from transparent to opaque while keeping the image's color, including its random
        // green.
        Color startColor = image.color;
        Color endColor = startColor;
        startColor.a = 0.0f;
        endColor.a = 1.0f;

        gameObject.SetActive(true);

        // Runs about 0.083 s at 12 per second, growing the root from startScale to normal size.
        for (float f = 0.0f; f < 1.0f; f += Time.unscaledDeltaTime * 12.0f)
        {
            rootTranform.localScale = Vector3.Lerp(startScale, endScale, f);
            image.color = Color.Lerp(startColor, endColor, f);

            yield return null;
        }

        rootTranform.localScale = endScale;
        image.color = endColor;
    }

    //PRIVATE
    [SerializeField] private Image image = null;
    [SerializeField] private Transform imageTranform = null;
    [SerializeField] private Transform rootTranform = null;

    private Coroutine animateCoroutine;
}
