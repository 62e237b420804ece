using System.Collections;
using UnityEngine;

// Token: 0x020002FF RID: 767
public class Boss01Core : MonoBehaviour, IDamageable
{
	// Token: 0x06001858 RID: 6232 RVA: 0x000B3B94 File Offset: 0x000B1D94
	public int Initialize(Boss01 parentBoss)
	{
		// Caches components and resolves life once; must run before Enable, which copies startLife
		// into currentLife.
		this.boss = parentBoss;
		this.trsf = base.transform;
		this.coll2D = base.GetComponents<Collider2D>();
		this.spriteRenderer = base.GetComponent<SpriteRenderer>();
		this.emissionModule = this.lighting.emission;
		for (int i = 0; i < this.bossDestructionDatas.Length; i++)
		{
			this.bossDestructionDatas[i].Setup();
		}
		// The overclock bonus is taken from the raw serialized life, before the difficulty
		// adjustment on the next line.
		this.overClockBonus = this.boss.GetOverClockBonus(this.life);
		this.startLife = this.boss.SetLifeAccordingToDifficulty(this.life, true);
		// Returned so the caller can add this part's share to the boss life total.
		return this.startLife;
	}

	// Token: 0x06001859 RID: 6233 RVA: 0x000B3C38 File Offset: 0x000B1E38
	public void Enable()
	{
		// Red channel 0 is the resting state; HitCouroutine raises red to 1 for the flash and
		// returns it to 0.
		this.spriteRenderer.color = new Color(0f, 0f, 0f, 1f);
		this.currentLife = this.startLife;
		this.vulnerable = false;
		this.dying = false;
		this.isActive = true;
		this.EnableColliders(true);
		// Emission starts at zero and rises only as damage accumulates in Hit.
		this.emissionModule.rateOverTime = 0f;
		this.lighting.Play(false);
	}

	// Token: 0x0600185A RID: 6234 RVA: 0x000B3CC4 File Offset: 0x000B1EC4
	public void Hit(int damages, HitType hitType, Owner owner)
	{
		// Invulnerable hits deal no damage and never touch the gauge; only Shot and OverClock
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
		// Fraction of life lost. Example: startLife 200, currentLife 50 gives 0.75, so emission is
		// 0.75 * 0.75 * 50 = 28.125 per second.
		float lifeLostRatio = ((float)this.startLife - this.currentLife) / this.startLife;
		this.emissionModule.rateOverTime = lifeLostRatio * lifeLostRatio * 50f;
		if (this.currentLife <= 0)
		{
			// Trims overkill so the gauge drops only by the life actually remaining. Example: 30
			// life hit for 50 gives currentLife -20, so 30 is reported.
			damages += this.currentLife;
			this.currentLife = 0;
			// Further hits while dying still reach this branch, but only the first starts the
			// destruction.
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

	// Token: 0x0600185B RID: 6235 RVA: 0x000B3D8C File Offset: 0x000B1F8C
	private IEnumerator HitCouroutine()
	{
		this.spriteRenderer.color = new Color(1f, this.spriteRenderer.color.g, this.spriteRenderer.color.b, 1f);
		this.boss.structure.color = this.spriteRenderer.color;
		yield return this.boss.waitHit;
		this.spriteRenderer.color = new Color(0f, this.spriteRenderer.color.g, this.spriteRenderer.color.b, 1f);
		this.boss.structure.color = this.spriteRenderer.color;
		yield break;
	}

	// Token: 0x0600185C RID: 6236 RVA: 0x000B3DA7 File Offset: 0x000B1FA7
	private IEnumerator DestroyCoroutine(Owner owner)
	{
		// Set first so hits arriving during the destruction sequence cannot start it again.
		this.dying = true;
		this.isActive = false;
		this.lighting.Stop(false);
		this.EnableColliders(false);
		this.boss.StopMovement(true);
		GameManager.instance.dropManager.SpawnCollectables(this.trsf.position, this.collectableDropData);
		SpriteRenderer[] sprites = new SpriteRenderer[]
		{
			this.spriteRenderer,
			this.boss.structure
		};
		// The core leaves its GameObject active and the boss movement stopped after the sequence,
		// unlike the pad.
		yield return base.StartCoroutine(this.boss.PlayDestructionDataCoroutine(this.bossDestructionDatas, this.trsf, sprites, this.overClockBonus, owner, true));
		yield break;
	}

	// Token: 0x0600185D RID: 6237 RVA: 0x000B3DC4 File Offset: 0x000B1FC4
	public void EnableColliders(bool enable)
	{
		for (int i = 0; i < this.coll2D.Length; i++)
		{
			this.coll2D[i].enabled = enable;
		}
	}

	// Token: 0x040025DF RID: 9695
	[SerializeField]
	private int life;

	// Token: 0x040025E0 RID: 9696
	[SerializeField]
	private ParticleSystem lighting;

	// Token: 0x040025E1 RID: 9697
	[SerializeField]
	private SoundData hitInvulnerableSound;

	// Token: 0x040025E2 RID: 9698
	[SerializeField]
	private CollectableDropData collectableDropData;

	// Token: 0x040025E3 RID: 9699
	[SerializeField]
	private BossDestructionData[] bossDestructionDatas;

	// Token: 0x040025E4 RID: 9700
	[HideInInspector]
	public Collider2D[] coll2D;

	// Token: 0x040025E5 RID: 9701
	[HideInInspector]
	public SpriteRenderer spriteRenderer;

	// Token: 0x040025E6 RID: 9702
	[HideInInspector]
	public bool vulnerable;

	// Token: 0x040025E7 RID: 9703
	[HideInInspector]
	public bool isActive;

	// Token: 0x040025E8 RID: 9704
	private int startLife;

	// Token: 0x040025E9 RID: 9705
	private int currentLife;

	// Token: 0x040025EA RID: 9706
	private int overClockBonus;

	// Token: 0x040025EB RID: 9707
	private bool dying;

	// Token: 0x040025EC RID: 9708
	private Coroutine hitCoroutine;

	// Token: 0x040025ED RID: 9709
	private Boss01 boss;

	// Token: 0x040025EE RID: 9710
	private Transform trsf;

	// Token: 0x040025EF RID: 9711
	private ParticleSystem.EmissionModule emissionModule;
}
