/*
 * Hides the listed sprite renderers each time the mob is enabled and shows them again after delay
 * seconds.
 */
using System.Collections;
using UnityEngine;

public class MobAttachedFX : MobComponent
{
    [SerializeField]
    float delay;

    [SerializeField]
    SpriteRenderer[] spriteRenderers;

    WaitForSeconds wait;

    public override void Initialize(Mob m)
    {
        base.Initialize(m);

        // Built once from delay and reused on every Enable.
        wait = new WaitForSeconds(delay);
    }

    public override void Enable()
    {
        base.Enable();

        for(int i = 0; i < spriteRenderers.Length; ++i)
        {
            spriteRenderers[i].enabled = false;
        }

        StartCoroutine(EnableCoroutine());
    }

    public override void Disable()
    {
        // Stopping the coroutines keeps a mob that is disabled before the delay runs out from
        // turning the sprites back on later.
        StopAllCoroutines();
        base.Disable();
    }

    IEnumerator EnableCoroutine()
    {
        yield return wait;

        for (int i = 0; i < spriteRenderers.Length; ++i)
        {
            spriteRenderers[i].enabled = true;
        }
    }
}
