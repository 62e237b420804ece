using System.Collections;
using UnityEngine;

// Token: 0x0200030E RID: 782
public class Boss01Pad : MonoBehaviour, IDamageable
{
	// Token: 0x060018AF RID: 6319 RVA: 0x000B5CCC File Offset: 0x000B3ECC
	public int Initialize(Boss01 parentBoss)
	{
		// Caches components and resolves life once; must run before Enable, which copies startLife
		// into currentLife.
		this.boss = parentBoss;
		this.trsf = base.transform;
		this.coll2D = base.GetComponent<Collider2D>();
		this.spriteRenderer = base.GetComponent<SpriteRenderer>();
		this.lineRenderer = base.GetComponentInChildren<MyLineRenderer>();
		this.emissionModule = this.lighting.emission;
		for (int i = 0; i < this.bossDestructionDatas.Length; i++)
		{
			this.bossDestructionDatas[i].Setup();
		}
		// The overclock bonus is taken from the raw serialized life, before the difficulty
		// adjustment on the next line.
		this.overClockBonus = this.boss.GetOverClockBonus(this.life);
		this.startLife = this.boss.SetLifeAccordingToDifficulty(this.life, true);
		return this.startLife;
	}

	// Token: 0x060018B0 RID: 6320 RVA: 0x000B5D78 File Offset: 0x000B3F78
	public void Enable()
	{
		// The pad starts hidden and unhittable; enabling its sprite and collider is left to other
		// code.
		this.spriteRenderer.enabled = false;
		this.coll2D.enabled = false;
		// Green tint with zero alpha; the hit flash changes only red and forces alpha to 1.
		this.spriteRenderer.color = new Color(0f, 1f, 0f, 0f);
		// Re-parents to the boss so the pad follows it again after an earlier destruction.
		this.trsf.SetParent(this.boss.trsf);
		this.currentLife = this.startLife;
		this.vulnerable = false;
		this.isActive = true;
		this.dying = false;
		this.emissionModule.rateOverTime = 0f;
		this.lighting.Play(false);
	}

	// Token: 0x060018B1 RID: 6321 RVA: 0x000B5E34 File Offset: 0x000B4034
	public void Hit(int damages, HitType hitType, Owner owner)
	{
		// Invulnerable hits deal no damage and never touch the gauge; only Normal and OverClock
		// hits play the blocked sound.
		if (!this.vulnerable)
		{
			if (hitType == HitType.Shot || hitType == HitType.OverClock)
			{
				if (this.hitInvulnerableSound != null)
				{
					SoundPlayer.instance.PlaySound(this.hitInvulnerableSound);
				}
			}
			return;
		}
		this.currentLife -= damages;
		// Fraction of life lost. Example: startLife 100, currentLife 40 gives 0.6, so emission is
		// 0.6 * 0.6 * 50 = 18 per second.
		float lifeLostRatio = ((float)this.startLife - this.currentLife) / this.startLife;
		this.emissionModule.rateOverTime = lifeLostRatio * lifeLostRatio * 50f;
		if (this.currentLife <= 0)
		{
			// Trims overkill so the gauge drops only by the life actually remaining.
			damages += this.currentLife;
			this.currentLife = 0;
			if (!this.dying)
			{
				base.StartCoroutine(this.DestroyCoroutine(owner));
			}
		}
		else
		{
			// Restarting the flash keeps overlapping hits from clearing the red tint early.
			if (this.hitCoroutine != null)
			{
				base.StopCoroutine(this.hitCoroutine);
			}
			this.hitCoroutine = base.StartCoroutine(this.HitCouroutine());
		}
		this.boss.UpdateBossLifeGauge(damages);
	}

	// Token: 0x060018B2 RID: 6322 RVA: 0x000B5F3B File Offset: 0x000B413B
	private IEnumerator DestroyCoroutine(Owner owner)
	{
		// Set first so hits arriving during destruction cannot start it again.
		this.dying = true;
		this.isActive = false;
		this.lighting.Stop(false);
		this.lineRenderer.Clear(false);
		this.coll2D.enabled = false;
		this.boss.StopMovement(true);
		GameManager.instance.dropManager.SpawnCollectables(this.trsf.position, this.collectableDropData);
		SpriteRenderer[] sprites = new SpriteRenderer[]
		{
			this.spriteRenderer
		};
		// Effects are centred on centerTransform rather than the pad's own transform.
		yield return base.StartCoroutine(this.boss.PlayDestructionDataCoroutine(this.bossDestructionDatas, this.centerTransform, sprites, this.overClockBonus, owner, true));
		// Unlike the core, a destroyed pad resumes boss movement, deactivates itself and clears
		// dying so Enable can reuse it.
		this.boss.StopMovement(false);
		base.gameObject.SetActive(false);
		this.dying = false;
		yield break;
	}

	// Token: 0x060018B3 RID: 6323 RVA: 0x000B5F58 File Offset: 0x000B4158
	private IEnumerator HitCouroutine()
	{
		this.spriteRenderer.color = new Color(1f, this.spriteRenderer.color.g, this.spriteRenderer.color.b, 1f);
		yield return this.boss.waitHit;
		this.spriteRenderer.color = new Color(0f, this.spriteRenderer.color.g, this.spriteRenderer.color.b, 1f);
		yield break;
	}

	// Token: 0x0400262B RID: 9771
	[SerializeField]
	private int life;

	// Token: 0x0400262C RID: 9772
	public Transform centerTransform;

	// Token: 0x0400262D RID: 9773
	[SerializeField]
	private ParticleSystem lighting;

	// Token: 0x0400262E RID: 9774
	[SerializeField]
	private SoundData hitInvulnerableSound;

	// Token: 0x0400262F RID: 9775
	[SerializeField]
	private CollectableDropData collectableDropData;

	// Token: 0x04002630 RID: 9776
	[SerializeField]
	private BossDestructionData[] bossDestructionDatas;

	// Token: 0x04002631 RID: 9777
	[HideInInspector]
	public Transform trsf;

	// Token: 0x04002632 RID: 9778
	[HideInInspector]
	public Collider2D coll2D;

	// Token: 0x04002633 RID: 9779
	[HideInInspector]
	public SpriteRenderer spriteRenderer;

	// Token: 0x04002634 RID: 9780
	[HideInInspector]
	public MyLineRenderer lineRenderer;

	// Token: 0x04002635 RID: 9781
	[HideInInspector]
	public bool vulnerable;

	// Token: 0x04002636 RID: 9782
	[HideInInspector]
	public bool isActive;

	// Token: 0x04002637 RID: 9783
	private int startLife;

	// Token: 0x04002638 RID: 9784
	private int currentLife;

	// Token: 0x04002639 RID: 9785
	private int overClockBonus;

	// Token: 0x0400263A RID: 9786
	private bool dying;

	// Token: 0x0400263B RID: 9787
	private Coroutine hitCoroutine;

	// Token: 0x0400263C RID: 9788
	private Boss01 boss;

	// Token: 0x0400263D RID: 9789
	private ParticleSystem.EmissionModule emissionModule;
}
