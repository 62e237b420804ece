using UnityEngine;
using System.Collections;

/// <summary>
/// Test boss whose parts are all vulnerable from the start, for checking part destruction only.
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
            parts[i].Initialize(this);
        }
    }

    public override void Enable()
    {
        base.Enable();

        for(int i = 0; i < parts.Length; ++i)
        {
            parts[i].Enable(true);
        }

        StartCoroutine(Phase1Coroutine());
    }

    /// <summary>
    /// Phase never ends; the loop only keeps the coroutine alive so the boss stays in this phase.
    /// </summary>
    IEnumerator Phase1Coroutine()
    {
        for(int i = 0; i < parts.Length; ++i)
        {
            parts[i].vulnerable = true;
        }

        while(true)
        {
            yield return null;
        }
    }
}
