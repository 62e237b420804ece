/*
 * Animates a UI door made of a lock, a top bar, a bottom bar and left and right sides, sliding
 * each piece between the anchored position it had at Initialize and a serialized end position.
 * Initialize must run first to capture those start positions. Enable snaps every piece back to
 * them and marks the door closed. Open and Close flip the shared open flag and start a coroutine
 * that moves the pieces in three stages: opening moves the lock, then the bars, then the sides,
 * and closing runs in the reverse order. The public inAnimation flag stays true from an accepted
 * request until the last stage finishes, so callers can poll it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelSelectionDoor : MonoBehaviour
{
    [SerializeField] private RectTransform LevelDisplayLock;
    [SerializeField] private RectTransform LevelDisplayBarre_Top;
    [SerializeField] private RectTransform LevelDisplayBarre_Bottom;
    [SerializeField] private RectTransform LevelDisplaySide_Left;
    [SerializeField] private RectTransform LevelDisplaySide_Right;

    /// <summary>
    /// Targets for the fully open door; the closed positions are not serialized but read from the
    /// transforms in Initialize.
    /// </summary>
    [SerializeField] private Vector2 LevelDisplayLock_EndPos;
    [SerializeField] private Vector2 LevelDisplayBarre_Top_EndPos;
    [SerializeField] private Vector2 LevelDisplayBarre_Bottom_EndPos;
    [SerializeField] private Vector2 LevelDisplaySide_Left_EndPos;
    [SerializeField] private Vector2 LevelDisplaySide_Right_EndPos;

    [SerializeField] private AnimationCurve openCurve;
    [SerializeField] private AnimationCurve closeCurve;
    [SerializeField] private float speed;

    [SerializeField] private SoundData openSound;
    [SerializeField] private SoundData closeSound;

    /// <summary>
    /// Closed positions captured by Initialize; Enable and CloseCoroutine return the pieces to
    /// these.
    /// </summary>
    private Vector2 LevelDisplayLock_StartPos;
    private Vector2 LevelDisplayBarre_Top_StartPos;
    private Vector2 LevelDisplayBarre_Bottom_StartPos;
    private Vector2 LevelDisplaySide_Left_StartPos;
    private Vector2 LevelDisplaySide_Right_StartPos;

    /// <summary>
    /// True once Open has been accepted, false after Close or Enable; it gates Open and Close so
    /// each only starts from the opposite state and repeated calls are ignored.
    /// </summary>
    private bool stat;

    [HideInInspector] public bool inAnimation;
    
    public void Initialize()
    {
        LevelDisplayLock_StartPos = LevelDisplayLock.anchoredPosition;
        LevelDisplayBarre_Top_StartPos = LevelDisplayBarre_Top.anchoredPosition;
        LevelDisplayBarre_Bottom_StartPos = LevelDisplayBarre_Bottom.anchoredPosition;
        LevelDisplaySide_Left_StartPos = LevelDisplaySide_Left.anchoredPosition;
        LevelDisplaySide_Right_StartPos = LevelDisplaySide_Right.anchoredPosition;
    }

    public void Enable()
    {
        // Also clears the busy flag, so a door re-enabled mid-animation is reported idle and reset
        // to closed.
        inAnimation = false;

        LevelDisplayLock.anchoredPosition = LevelDisplayLock_StartPos;
        LevelDisplayBarre_Top.anchoredPosition = LevelDisplayBarre_Top_StartPos;
        LevelDisplayBarre_Bottom.anchoredPosition = LevelDisplayBarre_Bottom_StartPos;
        LevelDisplaySide_Left.anchoredPosition = LevelDisplaySide_Left_StartPos;
        LevelDisplaySide_Right.anchoredPosition = LevelDisplaySide_Right_StartPos;

        stat = false;
    }

    public void Open()
    {
        // Unity cannot start a coroutine on an inactive object, so a request while hidden is
        // dropped and leaves both flags untouched.
        if (!gameObject.activeInHierarchy) return;
        if (!stat)
        {
            stat = true;
            inAnimation = true;
            StartCoroutine(OpenCoroutine());
        }
    }
    
    public void Close()
    {
        if (!gameObject.activeInHierarchy) return;
        if (stat)
        {
            stat = false;
            inAnimation = true;
            StartCoroutine(CloseCoroutine());
        }
    }

    IEnumerator OpenCoroutine()
    {
        // Real-time delay, so the door still opens while Time.timeScale is zero; the steps below
        // also use unscaled time for the same reason.
        yield return new WaitForSecondsRealtime(0.25f);

        SoundPlayer.instance.PlaySound(openSound);

        // p advances by unscaledDeltaTime * speed, so each stage lasts about 1 / speed seconds:
        // with speed 4 a stage takes 0.25 s and the whole opening about 1 s including the delay.
        // LerpUnclamped lets curve values outside 0..1 overshoot the end position.
        float p = 0;
        while (p < 1f)
        {
            float s = openCurve.Evaluate(p);
            LevelDisplayLock.anchoredPosition = Vector2.LerpUnclamped(LevelDisplayLock_StartPos, LevelDisplayLock_EndPos, s);
            yield return null;
            p += Time.unscaledDeltaTime * speed;
        }
        // The loop exits once p reaches 1 without evaluating the curve there, so the piece is
        // snapped to its exact end position.
        LevelDisplayLock.anchoredPosition = LevelDisplayLock_EndPos;

        p = 0;
        while (p < 1f)
        {
            float s = openCurve.Evaluate(p);
            LevelDisplayBarre_Top.anchoredPosition = Vector2.LerpUnclamped(LevelDisplayBarre_Top_StartPos, LevelDisplayBarre_Top_EndPos, s);
            LevelDisplayBarre_Bottom.anchoredPosition = Vector2.LerpUnclamped(LevelDisplayBarre_Bottom_StartPos, LevelDisplayBarre_Bottom_EndPos, s);
            yield return null;
            p += Time.unscaledDeltaTime * speed;
        }
        LevelDisplayBarre_Top.anchoredPosition = LevelDisplayBarre_Top_EndPos;
        LevelDisplayBarre_Bottom.anchoredPosition = LevelDisplayBarre_Bottom_EndPos;

        p = 0;
        while (p < 1f)
        {
            float s = openCurve.Evaluate(p);
            LevelDisplaySide_Left.anchoredPosition = Vector2.LerpUnclamped(LevelDisplaySide_Left_StartPos, LevelDisplaySide_Left_EndPos, s);
            LevelDisplaySide_Right.anchoredPosition = Vector2.LerpUnclamped(LevelDisplaySide_Right_StartPos, LevelDisplaySide_Right_EndPos, s);
            yield return null;
            p += Time.unscaledDeltaTime * speed;
        }
        LevelDisplaySide_Left.anchoredPosition = LevelDisplaySide_Left_EndPos;
        LevelDisplaySide_Right.anchoredPosition = LevelDisplaySide_Right_EndPos;

        // Cleared only after the final stage, so inAnimation covers the initial wait as well.
        inAnimation = false;
    }

    IEnumerator CloseCoroutine()
    {
        // Closing has no delay and plays the close curve from the open positions back to the start
        // positions, sides first and lock last.
        SoundPlayer.instance.PlaySound(closeSound);

        float p = 0;
        while (p < 1f)
        {
            float s = closeCurve.Evaluate(p);
            LevelDisplaySide_Left.anchoredPosition = Vector2.LerpUnclamped(LevelDisplaySide_Left_EndPos, LevelDisplaySide_Left_StartPos, s);
            LevelDisplaySide_Right.anchoredPosition = Vector2.LerpUnclamped(LevelDisplaySide_Right_EndPos, LevelDisplaySide_Right_StartPos, s);
            yield return null;
            p += Time.unscaledDeltaTime * speed;
        }
        LevelDisplaySide_Left.anchoredPosition = LevelDisplaySide_Left_StartPos;
        LevelDisplaySide_Right.anchoredPosition = LevelDisplaySide_Right_StartPos;

        p = 0;
        while (p < 1f)
        {
            float s = closeCurve.Evaluate(p);
            LevelDisplayBarre_Top.anchoredPosition = Vector2.LerpUnclamped(LevelDisplayBarre_Top_EndPos, LevelDisplayBarre_Top_StartPos, s);
            LevelDisplayBarre_Bottom.anchoredPosition = Vector2.LerpUnclamped(LevelDisplayBarre_Bottom_EndPos, LevelDisplayBarre_Bottom_StartPos, s);
            yield return null;
            p += Time.unscaledDeltaTime * speed;
        }
        LevelDisplayBarre_Top.anchoredPosition = LevelDisplayBarre_Top_StartPos;
        LevelDisplayBarre_Bottom.anchoredPosition = LevelDisplayBarre_Bottom_StartPos;

        p = 0;
        while (p < 1f)
        {
            float s = closeCurve.Evaluate(p);
            LevelDisplayLock.anchoredPosition = Vector2.LerpUnclamped(LevelDisplayLock_EndPos, LevelDisplayLock_StartPos, s);
            yield return null;
            p += Time.unscaledDeltaTime * speed;
        }
        LevelDisplayLock.anchoredPosition = LevelDisplayLock_StartPos;

        inAnimation = false;
    }
}
