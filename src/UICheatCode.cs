/*
 * Watches the system player's UI axes for a fixed sequence of directions and, once the whole
 * sequence is entered, plays a sound, hides the glyph row and invokes cheatEvent after an optional
 * real-time delay. Initialize must run first: it looks up the Rewired action ids, caches the glyph
 * count and gives each glyph the sprite for its direction. Enable resets progress, shows the
 * glyphs one by one and turns on Update; Disable hides them. Each correct direction advances a
 * step and allows two seconds for the next, while a wrong direction or a timeout starts over.
 * Selections raised by UICheatCodeGlyphSelectable make glyphs with the same direction play a short
 * animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Rewired;

public class UICheatCode : MonoBehaviour
{
    //PUBLIC
    //  Methods
    public void Initialize()
    {
        // Action ids are looked up once by name and reused by every Update.
        UIVerticalID = ReInput.mapping.GetActionId("UIVertical");
        UIHorizontalID = ReInput.mapping.GetActionId("UIHorizontal");

        // Kept disabled so Update reads no input until Enable is called.
        enabled = false;

        secretCodeSuccessful = false;
        glyphsLength = glyphs.Length;

        for (int i = 0; i < glyphsLength; ++i)
        {
            // Glyph i shows the sprite indexed by the i-th code direction's enum value, so
            // secretCodeInputs needs at least as many entries as glyphs.
            glyphs[i].Initialize(glyphSprites[(int)secretCodeInputs[i]]);
        }
    }

    //  Enable
    public void Enable()
    {
        // With oneUsageAllowed, a code that has already succeeded cannot be entered again.
        if(oneUsageAllowed && secretCodeSuccessful)
        {
            return;
        }

        secretCodeSuccessful = false;

        secretCodeinputTimer = 0.0f;
        currentSecretCodeStep = 0;

        enabled = true;

        // Clears the held-direction latch so the first input after enabling counts.
        buttonPressed = false;

        StartCoroutine(AppearCoroutine());

        UICheatCodeGlyphSelectable.OnAnimateGlyph += OnAnimateGlyph;
    }

    //  Disable
    public void Disable()
    {
        enabled = false;

        for (int i = 0; i < glyphsLength; ++i)
        {
            glyphs[i].Disable();
        }

        UICheatCodeGlyphSelectable.OnAnimateGlyph -= OnAnimateGlyph;
    }

    /// <summary>
    /// Every glyph whose code direction equals the selected one animates, so repeated directions
    /// animate together.
    /// </summary>
    private void OnAnimateGlyph(UIInputDirection uiInputDirection)
    {
        for (int i = 0; i < glyphsLength; ++i)
        {
            if(secretCodeInputs[i] == uiInputDirection)
            {
                glyphs[i].Animate();
            }
        }
    }

    private void Update()
    {
        // After success, input is ignored until Enable resets the flag.
        if(secretCodeSuccessful)
        {
            return;
        }

        float vertical = ReInput.players.SystemPlayer.GetAxis(UIVerticalID);
        float horizontal = ReInput.players.SystemPlayer.GetAxis(UIHorizontalID);

        // After a direction registers, both axes must return to zero before another counts, so a
        // held stick counts once.
        if(buttonPressed)
        {
            if(Mathf.Approximately(vertical, 0.0f) && Mathf.Approximately(horizontal, 0.0f))
            {                
                buttonPressed = false;
            }
            // Returning here also pauses the timeout while a direction is held.
            return;
        }

        // Vertical is checked first, so a diagonal past 0.5 on both axes counts as up or down.
        if (vertical > 0.5f)
        {
            SecretCodeStep(UIInputDirection.up);
        }
        else if (vertical < -0.5f)
        {
            SecretCodeStep(UIInputDirection.down);
        }
        else if (horizontal > 0.5f)
        {
            SecretCodeStep(UIInputDirection.right);
        }
        else if (horizontal < -0.5f)
        {
            SecretCodeStep(UIInputDirection.left);
        }

        if (secretCodeinputTimer > 0.0f)
        {
            secretCodeinputTimer -= Time.unscaledDeltaTime;
            return;
        }

        // The timer has run out, so progress returns to step 0; for example, two correct inputs
        // followed by more than two seconds of released stick restart the code.
        secretCodeinputTimer = 0.0f;

        currentSecretCodeStep = 0;
    }

    private void SecretCodeStep(UIInputDirection direction)
    {
        buttonPressed = true;

        // Compares against the direction expected at the current step.
        if (direction == secretCodeInputs[currentSecretCodeStep])
        {
            ++currentSecretCodeStep;

            secretCodeinputTimer = 2.0f;

            // Passing the last index means every direction of the code was entered in order.
            if (currentSecretCodeStep > secretCodeInputs.Length - 1)
            {
                secretCodeinputTimer = 0.0f;

                currentSecretCodeStep = 0;

                // Run on MainManager's instance, so deactivating this object does not stop the
                // confirmation.
                MainManager.instance.StartCoroutine(ConfirmSecretCodeCoroutine());
            }
        }
        else
        {
            // A wrong direction restarts at step 0 and is not retried as the first step; with code
            // up, up, down, the inputs up, up, up fail on the third, and that third up does not
            // count toward a new attempt.
            secretCodeinputTimer = 0.0f;

            currentSecretCodeStep = 0;
        }
    }

    //  AppearCoroutine
    private IEnumerator AppearCoroutine()
    {
        SoundPlayer.instance.PlaySound(glyphAppearSound);

        for (int i = 0; i < glyphsLength; ++i)
        {
            // Each glyph's appear animation runs on this object, started at least 0.025 s of real
            // time after the previous one.
            StartCoroutine(glyphs[i].GlyphAppearCoroutine(glyphAnimationScale));

            // About 0.025 s of unscaled time; at 60 fps that is two frames.
            for (float elapsed = 0.0f; elapsed < 0.025f; elapsed += Time.unscaledDeltaTime)
            {
                yield return null;
            }
        }
    }

    //  DisappearCoroutine
    private IEnumerator DisappearCoroutine()
    {
        for (int i = 0; i < glyphsLength; ++i)
        {
            glyphs[i].Disable();

            for (float elapsed = 0.0f; elapsed < 0.025f; elapsed += Time.unscaledDeltaTime)
            {
                yield return null;
            }
        }
    }

    private IEnumerator ConfirmSecretCodeCoroutine()
    {
        secretCodeSuccessful = true;

        SoundPlayer.instance.PlaySound(secretCodeSuccessSound);

        // The glyph row is hidden one by one while the delay below runs.
        StartCoroutine(DisappearCoroutine());

        // A zero or negative delay invokes the event on the same frame.
        if (eventInvokeDelay > 0)
        {
            yield return new WaitForSecondsRealtime(eventInvokeDelay);
        }

        cheatEvent.Invoke();
    }

    //PRIVATE
    [SerializeField] private bool oneUsageAllowed = false;
    [SerializeField] private UIInputDirection[] secretCodeInputs = null;
    [SerializeField] private SoundData secretCodeSuccessSound = null;
    [SerializeField] private float eventInvokeDelay = 0.0f;
    [SerializeField] private Sprite[] glyphSprites = null;
    [SerializeField] private UICheatCodeGlyph[] glyphs = null;
    [SerializeField] private UnityEvent cheatEvent = null;
    [SerializeField] private Vector3 glyphAnimationScale = Vector3.zero;
    [SerializeField] private SoundData glyphAppearSound = null;

    private float secretCodeinputTimer = 0.0f;
    private int currentSecretCodeStep = 0;
    private int UIVerticalID = 0;
    private int UIHorizontalID = 0;
    private bool secretCodeSuccessful = false;
    private int glyphsLength = 0;
    private bool buttonPressed = false;
}
