/*
 * Drives one player's in-game HUD canvas. Initialize removes the pause button and raycaster so the
 * canvas takes no pointer input. It then binds the canvas to the UI camera of the player at the
 * given index and initializes the child widgets. The flash image is toggled and tinted from
 * outside. SetAlpha fades the whole canvas group over unscaled time, so fades keep running while
 * time scale is zero.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PlayerUI : MonoBehaviour
{
    [SerializeField]
    private Canvas canvas = default;
    [SerializeField]
    private Image flash = default;
    [SerializeField]
    private Button pauseButton = default;
    [SerializeField]
    private GraphicRaycaster graphicRaycaster = default;
    [SerializeField]
    private CanvasGroup canvasGroup = default;

    public InGameUIScore inGameUIScore = default;
    public OverClockUI overClockUI = default;
    public BossUI bossUI = default;
    public TutoUI tutoUI = default;
    public DeathUI deathUI = default;
    public ShieldUI shieldUI = default;

    private Coroutine setAlphaCoroutine = default;

    public void Initialize(int index)
    {
        Destroy(pauseButton.gameObject);
        Destroy(graphicRaycaster);
        canvasGroup.blocksRaycasts = false;
        canvasGroup.interactable = false;
        canvas.worldCamera = GameManager.instance.cameraManager.playerCameras[index].uiCamera;
        deathUI.Initialize(index);
        overClockUI.Initialize(index);
        bossUI.Initialize();
        inGameUIScore.Initialize(index);
        shieldUI.Initialize();
        flash.enabled = false;
    }

    public void EnableFlash(bool enable) => flash.enabled = enable;

    public void ApplyFlashColor(Color color) => flash.color = color;

    public void Pause() => InGameUIManager.instance.OnPause();

    /// <summary>
    /// Stops any fade still running before starting the new one, so two coroutines never write the
    /// alpha at once; the new fade starts from whatever alpha the old one left.
    /// </summary>
    public void SetAlpha(float alpha, float duration)
    {
        if(setAlphaCoroutine != null)
        {
            StopCoroutine(setAlphaCoroutine);
        }
        setAlphaCoroutine = StartCoroutine(SetAlphaCoroutine(alpha, duration));
    }

    private IEnumerator SetAlphaCoroutine(float alpha, float duration)
    {
        float previousAlpha = canvasGroup.alpha;
        // Progress advances by frame time over duration: with duration 0.5 at 60 fps it gains
        // about 0.033 a frame and passes 1 after about 30 frames. The assignment after the loop
        // snaps to the exact target.
        for (float i = 0; i <= 1; i += Time.unscaledDeltaTime / duration)
        {
            canvasGroup.alpha = Mathf.Lerp(previousAlpha, alpha, i);
            yield return null;
        }
        canvasGroup.alpha = alpha;
        setAlphaCoroutine = null;
    }
}
