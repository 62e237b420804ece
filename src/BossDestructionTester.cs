using UnityEngine;
using System.Collections;

/// <summary>
/// Test boss whose parts are all vulnerable from the start, for checking part destruction; the boss
/// is destroyed with its last part.
/// </summary>
public class BossDestructionTester : BossBase
{
    [SerializeField]
    private BossPartBase[] parts;

    public override void Initialize()
    {
        base.Initialize();
        for(int i = 0; i < parts.Length; ++i)
        {
            totalLife += parts[i].Initialize(this);
        }
    }

    public override void Enable()
    {
        base.Enable();
        currentLife = totalLife;

        for(int i = 0; i < parts.Length; ++i)
        {
            parts[i].Enable(true);
        }

        StartCoroutine(Phase1Coroutine());
    }

    /// <summary>
    /// The phase ends when the parts' lives, summed into the gauge, are all gone.
    /// </summary>
    IEnumerator Phase1Coroutine()
    {
        for(int i = 0; i < parts.Length; ++i)
        {
            parts[i].vulnerable = true;
        }

        while(currentLife > 0)
        {
            yield return null;
        }
        DestroyBoss(Owner.none);
    }
}
