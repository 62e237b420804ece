/*
 * A boss body segment that follows a path while attached and breaks off once its life drops to a
 * set fraction of its starting life. Initialize turns the life returned by the base class into
 * that detach threshold, and Hit checks it after each applied hit. Detach turns the last path step
 * into a launch velocity plus a random spin. From then on the snake's phase updates call
 * MoveDetached instead of moving the part along a path; MoveDetached either bounces the part
 * inside a box or wraps it across the edges. The snake link and nextPart are assigned from outside
 * after Initialize.
 */
using System;
using UnityEngine;

public class Boss05Part : BossPartBase
{
	public override int Initialize(BossBase parentPoss)
	{
		if (this.detachFX != null)
		{
			// The pool is fetched only when an effect is assigned, so Detach must null-check
			// detachFXPool.
			this.detachFXPool = GameManager.instance.poolManager.GetPool(this.detachFX, Owner.none);
		}
		int initialLife = base.Initialize(parentPoss);
		// The cast truncates, so with a life of 200 and a detachLifePercent of 0.4 the threshold
		// is 80, and the part detaches once its life is 80 or lower.
		this.detachLifePoint = (int)(initialLife * this.detachLifePercent);
		return initialLife;
	}

	public override void Enable(bool spawn)
	{
		this.vulnerable = false;
		this.dying = false;
		this.spawning = false;
		this.isActive = true;
		this.currentLife = this.startLife;
		this.SetSpriteRenderersColor(this.startingColor);
		this.EnableColliders(false);
		base.gameObject.SetActive(true);
		// Each damage particle system is started with an emission rate of zero, so it runs but
		// emits nothing until its rate is raised elsewhere.
		for (int i = 0; i < this.damagedFxsLength; i++)
		{
			this.damagedFxs[i].Play(false);
			this.damagedFxsEmissionModules[i].rateOverTime = 0f;
		}
		if (spawn)
		{
			this.Spawn();
		}
		// Seeding previousPosition makes the first path step measure its direction from where the
		// part now stands, not from a stale position.
		this.previousPosition = this.trsf.position;
		// Clearing detached and restoring the normal sprite lets a reused part start attached and
		// shown as not vulnerable.
		this.detached = false;
		this.spriteRenderers[0].sprite = this.sprite;
	}

	public override void Switch()
	{
		// Toggles switchStat. The snake calls this each time a part takes a new path.
		if (this.switchStat)
		{
			this.switchStat = false;
			return;
		}
		this.switchStat = true;
	}

	public override void Hit(int damages, HitType hitType, Owner owner)
	{
		if (!this.CheckHit(hitType))
		{
			return;
		}
		this.ApplyHit(damages, hitType, owner);
		// The detached flag limits this to the first hit that reaches the threshold. Making
		// nextPart vulnerable passes vulnerability one link along the chain each time a part
		// breaks off.
		if (!this.detached && this.currentLife <= this.detachLifePoint)
		{
			this.Detach();
			this.SetNextPartVulnerable();
		}
	}

	protected void Detach()
	{
		this.detached = true;
		this.snake.RemovePartFromCount();
		this.bossWeaponManager.StopShoot();
		if (this.detachFXPool != null)
		{
			this.detachFXPool.ActivateAndSetParent(this.trsf);
		}
		// pathVector points from the new position back to the previous one, and trsf.up was set to
		// it, so negating sends the part onward along its travel. The speed is distance per step
		// divided by step time: a step of 0.1 with a fixedDeltaTime of 0.02 gives 5 units per
		// second.
		this.moveVector = this.GetDetachDirection(this.trsf.up) * -(this.pathVector.magnitude / Time.fixedDeltaTime);
		float spinDirection = 1f;
		// The spin sign is picked with even odds. Its magnitude is drawn between
		// detachRotationSpeed.x and detachRotationSpeed.y.
		if (UnityEngine.Random.value > 0.5f)
		{
			spinDirection = -1f;
		}
		this.rotationVector = new Vector3(0f, 0f, spinDirection * UnityEngine.Random.Range(this.detachRotationSpeed.x, this.detachRotationSpeed.y));
	}

	protected override void OnDeath()
	{
		base.OnDeath();
		this.snake.RemovePartFromAlive();
		// Zero or a negative index means no blast on death.
		if (this.weaponToShootOnDeath > 0)
		{
			this.bossWeaponManager.Blast(this.weaponToShootOnDeath);
		}
	}

	public void SetVulnerable()
	{
		this.vulnerable = true;
		this.spriteRenderers[0].sprite = this.vulnerableSprite;
	}

	protected void SetNextPartVulnerable()
	{
		if (this.nextPart != null)
		{
			this.nextPart.SetVulnerable();
		}
	}

	public void MoveDetached()
	{
		Vector3 localPosition = this.trsf.localPosition;
		// When switchStat is false, positions carry boss.switchoffset. Removing it here lets the
		// bounds below be checked in unshifted coordinates. It is added back later using
		// switchStat after any flip.
		if (!this.switchStat)
		{
			localPosition -= this.boss.switchoffset;
		}
		// Bounce mode clamps x to ±6 and y to ±8. The else-if chain handles one wall per call, so
		// x at 6.3 becomes 6 and the velocity is reflected off the normal (-1,0,0).
		if (this.bounce)
		{
			if (localPosition.x > 6f)
			{
				localPosition.x = 6f;
				this.Bounce(new Vector3(-1f, 0f, 0f));
			}
			else if (localPosition.x < -6f)
			{
				localPosition.x = -6f;
				this.Bounce(new Vector3(1f, 0f, 0f));
			}
			else if (localPosition.y > 8f)
			{
				localPosition.y = 8f;
				this.Bounce(new Vector3(0f, -1f, 0f));
			}
			else if (localPosition.y < -8f)
			{
				localPosition.y = -8f;
				this.Bounce(new Vector3(0f, 1f, 0f));
			}
		}
		else
		{
			// Wrap mode mirrors a coordinate that passes ±8 in x or ±10 in y, so x 8.2 becomes
			// -8.2. Any wrap flips switchStat, which moves the part into the other offset space
			// when the offset is re-applied.
			bool wrapped = false;
			if (localPosition.x > 8f || localPosition.x < -8f)
			{
				localPosition.x = -localPosition.x;
				wrapped = true;
			}
			if (localPosition.y > 10f || localPosition.y < -10f)
			{
				localPosition.y = -localPosition.y;
				wrapped = true;
			}
			if (wrapped)
			{
				this.switchStat = !this.switchStat;
			}
		}
		if (!this.switchStat)
		{
			localPosition += this.boss.switchoffset;
		}
		// Lerp clamps its factor to 0..1. With a multiplier of 0.5, a reduction of 1 and a
		// fixedDeltaTime of 0.02, each call scales velocity by 0.99, so the drift slows over time.
		this.moveVector = Vector3.Lerp(this.moveVector, this.moveVector * this.detachedSpeedMultiplier, Time.fixedDeltaTime * this.detachedSpeedReduction);
		this.trsf.localPosition = localPosition + this.moveVector * Time.fixedDeltaTime;
		this.trsf.Rotate(this.rotationVector * Time.fixedDeltaTime);
	}

	private void Bounce(Vector3 direction)
	{
		if (this.bounceSound != null)
		{
			SoundPlayer.instance.PlaySound(this.bounceSound);
		}
		// The velocity is mirrored about the wall normal, then turned by a random angle within
		// ±bounceDirectionRandom degrees about z.
		this.moveVector = Vector3.Reflect(this.moveVector, direction);
		this.moveVector = this.RandomizeDirection(this.moveVector, this.bounceDirectionRandom);
	}

	private Vector3 RandomizeDirection(Vector3 direction, float randomAngle)
	{
		return Quaternion.Euler(new Vector3(0f, 0f, UnityEngine.Random.Range(-randomAngle, randomAngle))) * direction;
	}

	private Vector3 GetDetachDirection(Vector3 direction)
	{
		Vector3 detachDirection = direction;
		// In horizontal mode y is forced to -0.2 while x is kept. The vector is then turned by 0
		// to detachDirectionRandom degrees: clockwise when x is non-negative, counterclockwise
		// otherwise. The result is normalized, so only its direction matters; Detach supplies the
		// speed.
		if (this.forceDetachDirectionHorizontal)
		{
			detachDirection.y = -0.2f;
			float turnAngle = UnityEngine.Random.Range(0f, this.detachDirectionRandom);
			if (detachDirection.x >= 0f)
			{
				detachDirection = Quaternion.Euler(new Vector3(0f, 0f, -turnAngle)) * detachDirection;
			}
			else
			{
				detachDirection = Quaternion.Euler(new Vector3(0f, 0f, turnAngle)) * detachDirection;
			}
		}
		else
		{
			float randomAngle = UnityEngine.Random.Range(-this.detachDirectionRandom, this.detachDirectionRandom);
			detachDirection = Quaternion.Euler(new Vector3(0f, 0f, randomAngle)) * detachDirection;
		}
		return detachDirection.normalized;
	}

	[SerializeField]
	private Sprite sprite;

	[SerializeField]
	private Sprite vulnerableSprite;

	[SerializeField]
	private float detachLifePercent;

	[SerializeField]
	private float detachedSpeedMultiplier;

	[SerializeField]
	private float detachedSpeedReduction;

	[SerializeField]
	private Vector2 detachRotationSpeed;

	[SerializeField]
	private float detachDirectionRandom;

	[SerializeField]
	private bool forceDetachDirectionHorizontal;

	[SerializeField]
	private bool bounce;

	[SerializeField]
	private float bounceDirectionRandom;

	[SerializeField]
	private SoundData bounceSound;

	[SerializeField]
	private PooledObjectData detachFX;

	[SerializeField]
	private int weaponToShootOnDeath;

	[HideInInspector]
	public Boss05PathManager.Path currentPath;

	[HideInInspector]
	public float currentPathProgression;

	[HideInInspector]
	public Vector3 previousPosition;

	[HideInInspector]
	public bool detached;

	[HideInInspector]
	public Boss05Part nextPart;

	[HideInInspector]
	public Vector3 moveVector;

	[HideInInspector]
	public Vector3 rotationVector;

	[HideInInspector]
	public Vector3 pathVector;

	[HideInInspector]
	public Boss05Snake snake;

	/// <summary>
	/// Life value at or below which Hit triggers Detach; set in Initialize.
	/// </summary>
	protected int detachLifePoint;

	private ObjectPool detachFXPool;
}
