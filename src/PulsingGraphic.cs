/*
 * Makes a UI Graphic pulse by multiplying its base color's alpha by an AnimationCurve sampled on a
 * repeating timer. The base color is read from the graphic in Awake and can be replaced with
 * ChangeColor; Update rebuilds the shown color from it every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PulsingGraphic : MonoBehaviour
{
    //PUBLIC

    //PROTECTED

    //PRIVATE
    //  Serialisable
    [SerializeField] private Graphic graphic = null;
    /// <summary>
    /// Pulse cycles per second: with speed 2 the curve is run through twice each second.
    /// </summary>
    [SerializeField] private float speed;
    [SerializeField] private AnimationCurve curve = null;
    
    //  Non serialisable
    private Color baseColor;
    /// <summary>
    /// Working copy, rewritten from baseColor on each frame so alpha changes never accumulate.
    /// </summary>
    private Color pulseColor;
    private float timer = 0.0f;

    //=================================================================================================================================
    //INITIALISE
    //=================================================================================================================================
    // INIT START
    private void Awake()
    {
        // The color set on the graphic at load becomes the base that the pulse scales.
        baseColor = graphic.color;
        pulseColor = baseColor;
    }

    //=================================================================================================================================
    //EVENTS
    //=================================================================================================================================
    // EVENTS START
    private void OnEnable()
    {
        // Every enable restarts the pulse from the curve's start.
        timer = 0.0f;
    }
    
    //=================================================================================================================================
    // EVENTS END
    //=================================================================================================================================
    
    //=================================================================================================================================
    // Method START
    public void ChangeColor(Color _color)
    {
        baseColor = _color;
        // Shown at once; the next Update applies the curve to the new color's alpha.
        graphic.color = baseColor;
    }

    private void Update()
    {
        timer += Time.unscaledDeltaTime;

        // Mathf.Repeat wraps into 0..1; for example timer 1.3 s with speed 2 gives 2.6, which
        // samples the curve at 0.6.
        float evaluateA = curve.Evaluate(Mathf.Repeat(timer * speed, 1.0f));

        pulseColor = baseColor;
        // Only alpha is scaled, so a curve value of 1 shows the base alpha unchanged.
        pulseColor.a *= evaluateA;
        graphic.color = pulseColor;
    }
}
