/*
 * Cross-fades between two background sets, set 1 and set 2, each made of opaque and transparent
 * sprites in On and Off variants. currentBackround true means set 1 is shown. ChangeBackground
 * starts a fade that swaps in global-alpha materials, shows all eight sprites, ramps the shared
 * _GlobalBackgroundAlpha shader value over the given duration, then flips the flag and restores
 * normal materials with only the new set visible. A player death cancels any fade and returns to
 * set 1.
 */
using System.Collections;
using UnityEngine;

public class LevelBackgroundChanger : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer bgOpaqueOn1;
    [SerializeField]
    private SpriteRenderer bgTransparentOn1;
    [SerializeField]
    private SpriteRenderer bgOpaqueOff1;
    [SerializeField]
    private SpriteRenderer bgTransparentOff1;

    [Space(20)]
    [SerializeField]
    private SpriteRenderer bgOpaqueOn2;
    [SerializeField]
    private SpriteRenderer bgTransparentOn2;
    [SerializeField]
    private SpriteRenderer bgOpaqueOff2;
    [SerializeField]
    private SpriteRenderer bgTransparentOff2;

    [Space(20)]
    [SerializeField]
    private Material materialTransparent1;
    [SerializeField]
    private Material materialTranparentGlobalAlpha1;

    [Space(20)]
    [SerializeField]
    private Material materialOpaque2;
    [SerializeField]
    private Material materialTransparent2;
    [SerializeField]
    private Material materialOpaqueGlobalAlpha2;
    [SerializeField]
    private Material materialTranparentGlobalAlpha2;

    /// <summary>
    /// True while set 1 is the shown background; it only flips when a fade completes.
    /// </summary>
    private bool currentBackround;
    private Coroutine changeBackgroundCoroutine;
    /// <summary>
    /// Shader property IDs are looked up once and shared by all instances.
    /// </summary>
    private static int globalBackgroundAlphaID = Shader.PropertyToID("_GlobalBackgroundAlpha");
    public static int overClockBackgroundID = Shader.PropertyToID("_OverClockBackground");

    /// <summary>
    /// Resets to set 1 and clears the global overclock background value; also used after a player
    /// death.
    /// </summary>
    public void Initialize()
    {
        currentBackround = true;
        SetBackroundsActive();
        Shader.SetGlobalFloat(overClockBackgroundID, 0f);
    }

    private void OnEnable()
    {
        // Subscribed only while enabled, so a disabled changer does not react to deaths.
        PlayersManager.OnDeath += OnPlayerDeath;
    }

    private void OnDisable()
    {
        PlayersManager.OnDeath -= OnPlayerDeath;
    }

    public void ChangeBackground(bool background, float duration)
    {
        // While a fade is running the flag still holds the old set. A repeated request for the
        // other set therefore restarts the fade from zero, and a request for the current set is
        // ignored.
        if (currentBackround != background)
        {
            if (changeBackgroundCoroutine != null) StopCoroutine(changeBackgroundCoroutine);
            changeBackgroundCoroutine = StartCoroutine(ChangeBackgroundCoroutine(duration));
        }
    }

    private void OnPlayerDeath()
    {
        if (changeBackgroundCoroutine != null) StopCoroutine(changeBackgroundCoroutine);
        Initialize();
    }

    private IEnumerator ChangeBackgroundCoroutine(float duration)
    {
        // Only set 1's transparent sprites and all of set 2's sprites get the global-alpha
        // materials; set 1's opaque sprites keep their material during the fade.
        bgTransparentOn1.sharedMaterial = materialTranparentGlobalAlpha1;
        bgTransparentOff1.sharedMaterial = materialTranparentGlobalAlpha1;
        bgOpaqueOn2.sharedMaterial = materialOpaqueGlobalAlpha2;
        bgOpaqueOff2.sharedMaterial = materialOpaqueGlobalAlpha2;
        bgTransparentOn2.sharedMaterial = materialTranparentGlobalAlpha2;
        bgTransparentOff2.sharedMaterial = materialTranparentGlobalAlpha2;

        // Sets the start value before the sprites appear: 1 when leaving set 1, 0 when leaving set
        // 2.
        if (currentBackround)
            Shader.SetGlobalFloat(globalBackgroundAlphaID, 1f);
        else
            Shader.SetGlobalFloat(globalBackgroundAlphaID, 0f);

        bgOpaqueOn1.gameObject.SetActive(true);
        bgTransparentOn1.gameObject.SetActive(true);
        bgOpaqueOff1.gameObject.SetActive(true);
        bgTransparentOff1.gameObject.SetActive(true);
        bgOpaqueOn2.gameObject.SetActive(true);
        bgTransparentOn2.gameObject.SetActive(true);
        bgOpaqueOff2.gameObject.SetActive(true);
        bgTransparentOff2.gameObject.SetActive(true);

        // Time is normalized to the duration. For example, a 2 second fade at 60 frames per second
        // takes about 120 frames. A duration of 0 makes the step infinite, so the loop ends after
        // one frame.
        for (float time = 0f; time < 1f; time += Time.deltaTime / duration)
        {
            if (currentBackround)
                Shader.SetGlobalFloat(globalBackgroundAlphaID, 1f - time);
            else
                Shader.SetGlobalFloat(globalBackgroundAlphaID, time);
            yield return null;
        }

        // The flag flips before SetBackroundsActive so it shows the set just faded to.
        currentBackround = !currentBackround;
        SetBackroundsActive();
        changeBackgroundCoroutine = null;
    }

    /// <summary>
    /// Puts back the normal materials for the set being shown, then enables that set's four sprites
    /// and disables the other four.
    /// </summary>
    private void SetBackroundsActive()
    {
        if (currentBackround)
        {
            bgTransparentOn1.sharedMaterial = materialTransparent1;
            bgTransparentOff1.sharedMaterial = materialTransparent1;
        }
        else
        {
            bgOpaqueOn2.sharedMaterial = materialOpaque2;
            bgOpaqueOff2.sharedMaterial = materialOpaque2;
            bgTransparentOn2.sharedMaterial = materialTransparent2;
            bgTransparentOff2.sharedMaterial = materialTransparent2;
        }
        bgOpaqueOn1.gameObject.SetActive(currentBackround);
        bgTransparentOn1.gameObject.SetActive(currentBackround);
        bgOpaqueOff1.gameObject.SetActive(currentBackround);
        bgTransparentOff1.gameObject.SetActive(currentBackround);
        bgOpaqueOn2.gameObject.SetActive(!currentBackround);
        bgTransparentOn2.gameObject.SetActive(!currentBackround);
        bgOpaqueOff2.gameObject.SetActive(!currentBackround);
        bgTransparentOff2.gameObject.SetActive(!currentBackround);
    }
}
