using UnityEngine;

// Token: 0x02000308 RID: 776
public class Boss01ModulesPatternManager : MonoBehaviour
{
	// Token: 0x060018A6 RID: 6310 RVA: 0x000B5A08 File Offset: 0x000B3C08
	public int Initialize(Boss01 parentBoss)
	{
		this.boss = parentBoss;
		this.patternCount = this.patterns.Length;
		int result = 0;
		for (int i = 0; i < this.patternCount; i++)
		{
			// Total module count over all patterns.
			result += this.patterns[i].Initialize(parentBoss);
		}
		return result;
	}

	// Token: 0x060018A7 RID: 6311 RVA: 0x000B5A50 File Offset: 0x000B3C50
	public void Enable()
	{
		for (int i = 0; i < this.patternCount; i++)
		{
			this.patterns[i].Enable();
		}
	}

	// Token: 0x060018A8 RID: 6312 RVA: 0x000B5A78 File Offset: 0x000B3C78
	public void Clear()
	{
		for (int i = 0; i < this.patternCount; i++)
		{
			this.patterns[i].Clear();
		}
	}

	// Token: 0x060018A9 RID: 6313 RVA: 0x000B5AA0 File Offset: 0x000B3CA0
	public void DoUpdate()
	{
		// Counts patterns that still have modules; empty patterns are skipped and no longer
		// updated.
		int activePatternCount = 0;
		for (int i = 0; i < this.patternCount; i++)
		{
			if (this.patterns[i].currentModulesCount > 0)
			{
				activePatternCount++;
				this.patterns[i].DoUpdate();
			}
		}
		// Once every pattern is empty the boss is told the module phase is finished; this repeats
		// on every DoUpdate while all are empty.
		if (activePatternCount == 0)
		{
			this.boss.FinishModulePattern();
		}
	}

	// Token: 0x04002609 RID: 9737
	public float waitBeforeUpdate;

	// Token: 0x0400260A RID: 9738
	public Difficulty difficulty;

	// Token: 0x0400260B RID: 9739
	[SerializeField]
	private Boss01ModulesPattern[] patterns;

	// Token: 0x0400260C RID: 9740
	private Boss01 boss;

	// Token: 0x0400260D RID: 9741
	private int patternCount;
}
