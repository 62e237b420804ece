/*
 * Logo that starts hidden and, when its animation starts, shows itself and plays a sound. Its
 * Animator drives the Demo and MoveUp states. The finished flag is cleared by StartAnimation and
 * only becomes true when SetAnimationFinished is called, so callers can poll isAnimationFinished
 * to wait for the end.
 */
using UnityEngine;

public class GameLogo : MonoBehaviour
{
    [SerializeField] private Animator animator;
    [SerializeField] private SoundData moveSound;
    [SerializeField] private SoundData gameLogoSound;
    private bool animationFinished;

    public void Initialize()
    {
        gameObject.SetActive(false);
    }

    public void StartAnimation()
    {
        animationFinished = false;
        gameObject.SetActive(true);
        SoundPlayer.instance.PlaySound(gameLogoSound);
    }

    public void DemoAnimation()
    {
        animator.SetBool("Demo", true);
    }

    public void MoveUpAnimation()
    {
        animator.SetTrigger("MoveUp");
    }

    public void MoveSound()
    {
        SoundPlayer.instance.PlaySound(moveSound);
    }

    public void SetAnimationFinished()
    {
        animationFinished = true;
    }

    public bool isAnimationFinished()
    {
        return animationFinished;
    }
}
