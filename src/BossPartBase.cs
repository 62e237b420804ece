/*
 * Runs one damageable piece of a boss through its life. Initialize caches settings and gets the
 * starting life from the parent boss, Enable resets state each time the part is brought in, Hit
 * filters and applies damage, and coroutines run the spawn fade, hit flash, switch move and
 * destruction. Initialize must run before Enable, because Enable reads startLife and the emission
 * arrays that Initialize fills. Hits are rejected until vulnerable is set true, which this class
 * never does itself. Sprite colour channels carry state: green and alpha fade during spawn and
 * switch, and red flashes on a hit.
 */
using System.Collections;
using UnityEngine;

public class BossPartBase : MonoBehaviour, IDamageable
{
	[SerializeField]
	protected int life;
	[SerializeField]
	protected Color startingColor;
	[SerializeField]
	protected SpriteRenderer[] spriteRenderers;
	[SerializeField]
	protected Collider2D[] colliders2D;
	[SerializeField]
	protected Transform bossDestructionTransform;
	[SerializeField]
	protected float spawnDuration;
	[SerializeField]
	protected bool changeLifeWithPlayersCount = true;
	[SerializeField]
	protected bool updateBossLifeGauge = true;
	public BossWeaponManager bossWeaponManager;
	[SerializeField]
	protected BossDestructionData[] bossDestructionDatas;
	[SerializeField]
	public CollectableDropData collectableDropData;
	[SerializeField]
	protected ParticleSystem[] damagedFxs;
	[SerializeField]
	protected GameObject switchFX;
	[SerializeField]
	protected SoundData spawnSound;
	[SerializeField]
	protected SoundData hitInvulnerableSound;
	[HideInInspector]
	public bool switchStat;
	[HideInInspector]
	public bool isActive;
	[HideInInspector]
	public bool vulnerable;
	[HideInInspector]
	public bool dying;
	[HideInInspector]
	public bool spawning;
	[HideInInspector]
	public Transform trsf;
	protected BossBase boss;
	protected int startLife;
	protected int currentLife;
	protected int overClockBonus;
	protected ParticleSystem.EmissionModule[] damagedFxsEmissionModules;
	protected float[] damagedFxsEmissionRates;
	protected Color currentSpritesColor;
	protected Coroutine hitCoroutine;
	protected Coroutine switchCoroutine;
	protected WaitForSeconds waitHit;
	protected int damagedFxsLength;
	/// <summary>
	/// Returns the difficulty-adjusted life so the boss can count it. overClockBonus is computed
	/// from the raw serialized life, before that adjustment. The method ends by deactivating the
	/// object, so the part stays hidden until Enable.
	/// </summary>
	public virtual int Initialize(BossBase parentPoss)
	{
		trsf = base.transform;
		boss = parentPoss;
		// Destruction effects and collectable drops fall back to the part's own position when no
		// transform is assigned.
		if (bossDestructionTransform == null)
		{
			bossDestructionTransform = trsf;
		}
		overClockBonus = boss.GetOverClockBonus(life);
		startLife = boss.SetLifeAccordingToDifficulty(life, changeLifeWithPlayersCount);
		damagedFxsLength = damagedFxs.Length;
		// The arrays are only allocated when there are effects; with zero effects they stay null,
		// and the loops that use them never run.
		if (damagedFxsLength > 0)
		{
			damagedFxsEmissionModules = new ParticleSystem.EmissionModule[damagedFxsLength];
			damagedFxsEmissionRates = new float[damagedFxsLength];
		}
		for (int i = 0; i < damagedFxsLength; i++)
		{
			damagedFxsEmissionModules[i] = damagedFxs[i].emission;
			// The inspector's constant emission rate is saved as the full-damage rate. Enable
			// drops emission to zero, and ApplyHit scales it back up toward this value.
			damagedFxsEmissionRates[i] = damagedFxs[i].emission.rateOverTime.constant;
			damagedFxs[i].Stop();
		}
		for (int j = 0; j < bossDestructionDatas.Length; j++)
		{
			bossDestructionDatas[j].Setup();
		}
		if (bossWeaponManager != null)
		{
			bossWeaponManager.Initialize();
		}
		// One cached yield instruction is reused by every hit flash; 0.032 seconds is the flash
		// length.
		waitHit = new WaitForSeconds(0.032f);
		base.gameObject.SetActive(value: false);
		return startLife;
	}
	/// <summary>
	/// Resets life and flags, shows the part with colliders off, and restarts the damage effects at
	/// zero emission. With spawn false the colliders stay off until something else enables them;
	/// with spawn true, SpawnCoroutine turns them on after its fade.
	/// </summary>
	public virtual void Enable(bool spawn)
	{
		vulnerable = false;
		dying = false;
		spawning = false;
		isActive = true;
		currentLife = startLife;
		SetSpriteRenderersColor(startingColor);
		EnableColliders(enable: false);
		if (switchFX != null)
		{
			switchFX.SetActive(value: false);
		}
		base.gameObject.SetActive(value: true);
		for (int i = 0; i < damagedFxsLength; i++)
		{
			damagedFxs[i].Play();
			damagedFxsEmissionModules[i].rateOverTime = 0f;
		}
		if (spawn)
		{
			Spawn();
		}
		// switchStat comes from the part's current x position, so later switches move the part in
		// the matching direction.
		switchStat = PlayersSwitchManager.GetSwitchStatFromPosition(trsf.position.x);
	}
	/// <summary>
	/// Clearing switchCoroutine is needed because the stopped switch never reaches its own reset
	/// line, and Switch would otherwise refuse to start again.
	/// </summary>
	public virtual void ResetBossPart()
	{
		StopAllCoroutines();
		base.gameObject.SetActive(value: false);
		switchCoroutine = null;
		for (int i = 0; i < damagedFxsLength; i++)
		{
			damagedFxs[i].Stop();
		}
		if (bossWeaponManager != null)
		{
			bossWeaponManager.StopShootImmediate();
		}
	}
	public virtual void Spawn()
	{
		StartCoroutine(SpawnCoroutine());
	}
	protected virtual bool CheckHit(HitType hitType)
	{
		if (!vulnerable)
		{
			// Only shot and overclock hits get the invulnerable clang; other hit types are
			// dropped silently.
			if (hitType == HitType.Shot || hitType == HitType.OverClock)
			{
				if (hitInvulnerableSound != null)
				{
					SoundPlayer.instance.PlaySound(hitInvulnerableSound);
				}
			}
			return false;
		}
		// Vulnerability is checked first, so a part that is both invulnerable and inactive still
		// plays the clang.
		if (!isActive)
		{
			return false;
		}
		return true;
	}
	protected virtual void ApplyHit(int damages, HitType hitType, Owner owner)
	{
		currentLife -= damages;
		if (currentLife <= 0)
		{
			// Caps the reported damage at what was left. With 30 life and a 50 hit, currentLife
			// becomes -20 and damages becomes 30, so the boss gauge never loses more than the part
			// had.
			damages += currentLife;
			currentLife = 0;
			// The dying check stops a second lethal hit from starting another destruction.
			// DestroyCoroutine also clears isActive, so CheckHit normally blocks such hits first.
			if (!dying)
			{
				StartCoroutine(DestroyCoroutine(owner));
			}
		}
		else
		{
			// Damage effects grow linearly with lost life: at 25 of 100 life, damageRatio is 0.75
			// and each effect emits 75% of its saved rate.
			float damageRatio = 1f - GetCurrentLifeRatio();
			for (int i = 0; i < damagedFxsLength; i++)
			{
				damagedFxsEmissionModules[i].rateOverTime = damagedFxsEmissionRates[i] * damageRatio;
			}
			// Only the newest flash runs. Stopping the older flash means the new one is what sets
			// red back to zero.
			if (hitCoroutine != null)
			{
				StopCoroutine(hitCoroutine);
			}
			hitCoroutine = StartCoroutine(HitCouroutine());
		}
		if (updateBossLifeGauge)
		{
			boss.UpdateBossLifeGauge(damages);
		}
	}
	public virtual void Hit(int damages, HitType hitType, Owner owner)
	{
		if (CheckHit(hitType))
		{
			ApplyHit(damages, hitType, owner);
		}
	}
	/// <summary>
	/// Ignored while a switch is running. switchCoroutine is cleared at the end of SwitchCoroutine
	/// or by ResetBossPart.
	/// </summary>
	public virtual void Switch()
	{
		if (switchCoroutine == null)
		{
			switchCoroutine = StartCoroutine(SwitchCoroutine());
		}
	}
	/// <summary>
	/// currentSpritesColor is remembered so the fades can change one channel and keep the others.
	/// </summary>
	public virtual void SetSpriteRenderersColor(Color c)
	{
		currentSpritesColor = c;
		for (int i = 0; i < spriteRenderers.Length; i++)
		{
			spriteRenderers[i].color = c;
		}
	}
	public virtual void SetSpriteRenderersSortingOrder(int order)
	{
		for (int i = 0; i < spriteRenderers.Length; i++)
		{
			spriteRenderers[i].sortingOrder = order;
		}
	}
	public virtual void EnableColliders(bool enable)
	{
		for (int i = 0; i < colliders2D.Length; i++)
		{
			colliders2D[i].enabled = enable;
		}
	}
	public int GetCurrentLife()
	{
		return currentLife;
	}
	/// <summary>
	/// Divides by startLife, so the ratio only makes sense after Initialize has set it.
	/// </summary>
	public float GetCurrentLifeRatio()
	{
		return (float)currentLife / startLife;
	}
	/// <summary>
	/// Fades alpha from 0 to 1 over spawnDuration while green goes from 1 to 0. It then forces the
	/// final colour and enables colliders, so the part can't be hit during the fade. With
	/// spawnDuration 2 at 60 frames a second, t rises about 0.0083 per frame, so the fade takes
	/// about 120 frames.
	/// </summary>
	protected virtual IEnumerator SpawnCoroutine()
	{
		spawning = true;
		if (spawnSound != null)
		{
			SoundPlayer.instance.PlaySound(spawnSound);
		}
		float t = 0f;
		while (t < 1f)
		{
			SetSpriteRenderersColor(new Color(currentSpritesColor.r, 1f - t, currentSpritesColor.b, t));
			yield return null;
			t += Time.deltaTime / spawnDuration;
		}
		SetSpriteRenderersColor(new Color(currentSpritesColor.r, 0f, currentSpritesColor.b, 1f));
		EnableColliders(enable: true);
		spawning = false;
	}
	/// <summary>
	/// Sets red to full for one waitHit, then sets red to zero. It doesn't restore whatever red
	/// value the sprites had before the hit.
	/// </summary>
	protected virtual IEnumerator HitCouroutine()
	{
		SetSpriteRenderersColor(new Color(1f, currentSpritesColor.g, currentSpritesColor.b, 1f));
		yield return waitHit;
		SetSpriteRenderersColor(new Color(0f, currentSpritesColor.g, currentSpritesColor.b, 1f));
	}
	/// <summary>
	/// isActive is cleared first so CheckHit rejects hits while the boss plays the destruction
	/// sequence. The object is hidden only after that nested coroutine finishes.
	/// </summary>
	protected virtual IEnumerator DestroyCoroutine(Owner owner)
	{
		isActive = false;
		dying = true;
		OnDeath();
		if (bossWeaponManager != null)
		{
			bossWeaponManager.StopShootImmediate();
		}
		for (int i = 0; i < damagedFxsLength; i++)
		{
			damagedFxs[i].Stop();
		}
		EnableColliders(enable: false);
		yield return StartCoroutine(boss.PlayDestructionDataCoroutine(bossDestructionDatas, bossDestructionTransform, spriteRenderers, overClockBonus, owner, true));
		dying = false;
		base.gameObject.SetActive(value: false);
	}
	/// <summary>
	/// Fades out over 0.25 s with colliders off, then moves by boss.switchoffset: it adds the
	/// offset when switchStat is true and subtracts it otherwise, then flips the flag. It then
	/// fades back in over 0.25 s and re-enables the colliders.
	/// </summary>
	protected virtual IEnumerator SwitchCoroutine()
	{
		EnableColliders(enable: false);
		if (switchFX != null)
		{
			switchFX.SetActive(value: true);
		}
		float t;
		for (t = 0f; t < 1f; t += Time.deltaTime / 0.25f)
		{
			yield return null;
			SetSpriteRenderersColor(new Color(currentSpritesColor.r, t, currentSpritesColor.b, 1f - t));
		}
		SetSpriteRenderersColor(new Color(currentSpritesColor.r, 1f, currentSpritesColor.b, 0f));
		if (switchStat)
		{
			trsf.position += boss.switchoffset;
			switchStat = false;
		}
		else
		{
			trsf.position -= boss.switchoffset;
			switchStat = true;
		}
		t = 0f;
		while (t < 1f)
		{
			yield return null;
			SetSpriteRenderersColor(new Color(currentSpritesColor.r, 1f - t, currentSpritesColor.b, t));
			t += Time.deltaTime / 0.25f;
		}
		SetSpriteRenderersColor(new Color(currentSpritesColor.r, 0f, currentSpritesColor.b, 1f));
		EnableColliders(enable: true);
		switchCoroutine = null;
	}
	/// <summary>
	/// Drops collectables at the destruction transform, which Initialize set to the part itself
	/// when none was assigned.
	/// </summary>
	protected virtual void OnDeath()
	{
		GameManager.instance.dropManager.SpawnCollectables(bossDestructionTransform.position, collectableDropData);
	}
}
