/*
 * Drives one ParticleSystem as a projectile emitter. Initialize sets the collision layers, the
 * owner colour and the pools used for destroy effects, and it must run before Shoot or FixedUpdate
 * because both use the cached transform and particle buffer. Shoot moves the emitter and emits a
 * burst. FixedUpdate reads every live particle into the shared buffer, applies homing, level
 * scrolling and velocity scaling, then writes the particles back. Collisions go through Collision,
 * which deals damage and spawns effects. Particles older than lifeDuration, or all of them when
 * the destroy-projectiles event fires, go through DestroyParticle.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Rendering;

public class ParticleProjectile : MonoBehaviour
{

	[SerializeField] private ParticleProjectileData data;
	[SerializeField] private ParticleSystem pSystem;
	[SerializeField] private Vector3 rotationOffset;

	/// <summary>
	/// Reused by OnParticleCollision so that each collision does not allocate a new list.
	/// </summary>
	private List<ParticleCollisionEvent> collisionEvents = new List<ParticleCollisionEvent>();
	/// <summary>
	/// Up vector that LookRotation uses in the direction overload of Shoot.
	/// </summary>
	private static Vector3 zVector = new Vector3(0, 0, 1);

	/// <summary>
	/// Sized in Initialize to main.maxParticles so GetParticles can return every live particle.
	/// FixedUpdate and OnDestroyProjectiles both use it.
	/// </summary>
	private ParticleSystem.Particle[] particles;
	private Transform trsf;
	private LevelManager levelManager;
	private Quaternion offset;
	private float lifeDuration;

	private TargetFinder targetFinder;

	/// <summary>
	/// These stay null when the data names no effect, and Collision and DestroyParticle check for
	/// that.
	/// </summary>
	protected ObjectPool destroyFXPool;
	protected ParticleProjectile destroyParticleProjectilePool;

	protected Owner owner;

	public virtual void Initialize(Owner _owner)
	{
		owner = _owner;

		particles = new ParticleSystem.Particle[pSystem.main.maxParticles];

		trsf = transform;
		offset = Quaternion.Euler(rotationOffset);

		var col = pSystem.collision;
		col.collidesWith = data.collisionLayerMask;

		var main = pSystem.main;

		pSystem.GetComponent<ParticleSystemRenderer>().sortMode = ParticleSystemSortMode.YoungestInFront;

		// Lifetime is stretched 0.1 s past lifeDuration. For example, a configured 2 s becomes 2.1
		// s, so the age check in FixedUpdate (age > 2) fires while the particle is still alive and
		// can spawn its destroy effects.
		if (data.lifeEndCallBack)
		{
			lifeDuration = pSystem.main.startLifetime.constant;

			main = pSystem.main;
			main.startLifetime = lifeDuration+0.1f;
		}

		levelManager = GameManager.instance.levelManager;

		if (data.followTarget && targetFinder == null)
		{
			targetFinder = GameManager.instance.targetFinder;
		}

		if (owner != Owner.none)
		{
			if (data.setColorToOwner)
			{
				// The player colour is picked by the owner's enum value used as an index.
				ParticleSystem.MinMaxGradient col1 = new ParticleSystem.MinMaxGradient(MainManager.instance.playersColors.colors[(int)owner]);
				main.startColor = col1;

				if (MainManager.instance.playersCount > 1)
				{
					// With more than one player, the owner index is written into the renderer's
					// property block. GetPropertyBlock is read first so values already in the
					// block are kept.
					MaterialPropertyBlock materialPropertyBlock = new MaterialPropertyBlock();

					Renderer renderer = GetComponent<Renderer>();
					renderer.GetPropertyBlock(materialPropertyBlock);

					materialPropertyBlock.SetFloat(CameraPrecull.playerIndexID, (int)owner);
					renderer.SetPropertyBlock(materialPropertyBlock);
				}
			}

			if (data.destroyFX != null)
			{
				destroyFXPool = GameManager.instance.poolManager.GetPool(data.destroyFX, owner);
			}

			if (data.destroyParticleProjectile != null)
			{
				destroyParticleProjectilePool = GameManager.instance.particleProjectilePool.GetParticleProjectile(data.destroyParticleProjectile, owner);
			}
		}
		else
		{
			destroyFXPool = GameManager.instance.poolManager.GetPool(data.destroyFX, Owner.none);
			destroyParticleProjectilePool = GameManager.instance.particleProjectilePool.GetParticleProjectile(data.destroyParticleProjectile, Owner.none);
		}
}

	private void OnEnable()
	{
		PlayersManager.OnDeath += OnPlayerDeath;

		if (data.subscribeToOnDestroyProjectilesEvent)
		{
			GameManager.OnDestroyProjetiles += OnDestroyProjectiles;
		}
	}

	private void OnDisable()
	{
		PlayersManager.OnDeath -= OnPlayerDeath;

		if (data.subscribeToOnDestroyProjectilesEvent)
		{
			GameManager.OnDestroyProjetiles -= OnDestroyProjectiles;
		}
	}

	/// <summary>
	/// Each Shoot overload writes localPosition and localRotation, so the values match world space
	/// only when the parent transform has no offset.
	/// </summary>
	public void Shoot(int count, Transform cannon)
	{
		trsf.localPosition = cannon.position;
		// rotationOffset is applied after the cannon's rotation, so it acts in the cannon's local
		// frame.
		trsf.localRotation = cannon.rotation * offset;
		pSystem.Emit(count);
	}

	public void Shoot(int count, Vector3 position, Vector3 direction)
	{
		trsf.localPosition = position;
		trsf.localRotation = Quaternion.LookRotation(direction, zVector) * offset;
		pSystem.Emit(count);
	}

	public void Shoot(int count, Vector3 position, Quaternion rotation)
	{
		trsf.localPosition = position;
		trsf.localRotation = rotation * offset;
		pSystem.Emit(count);
	}

	/// <summary>
	/// Keeps whatever rotation the emitter had from the previous shot.
	/// </summary>
	public void Shoot(int count, Vector3 position)
	{
		trsf.localPosition = position;
		pSystem.Emit(count);
	}
	

	/// <summary>
	/// Every branch below does the same steps in a different combination, chosen by followTarget,
	/// moveWithLevel and lifeEndCallBack.
	/// </summary>
	public void FixedUpdate()
	{
		if (pSystem.IsAlive())
		{
			int aliveParticlesCount = pSystem.GetParticles(particles);

			if (data.followTarget)
			{
				// Each step adds this much speed toward the nearest target. For example,
				// followSpeed 10 with a fixed step of 0.02 s adds 0.2 along the normalized
				// direction.
				float followSpeed = data.followSpeed * Time.fixedDeltaTime;

				if (data.moveWithLevel && data.lifeEndCallBack)
				{
					// Moves particles down by the distance the level scrolls in one step.
					Vector3 moveFrame = new Vector3(0, levelManager.speed * Time.fixedDeltaTime, 0);
					// Velocity scale per step. With acceleration -2 and a step of 0.02 s it is
					// 0.96, so speed drops 4% each step. A positive value speeds particles up.
					// Values at or below -1/step are clamped to 0, which stops the particle.
					float decel = Mathf.Max(0f, (1f + data.acceleration * Time.fixedDeltaTime));

					for (int i = 0; i < aliveParticlesCount; i++)
					{
						Vector3 velo = 
							(targetFinder.GetNearestTargetPlayerPosition(particles[i].position) 
							- particles[i].position).normalized * followSpeed;
							
						particles[i].position -= moveFrame;
						particles[i].velocity += velo;

						particles[i].velocity *= decel;

						// Age is startLifetime minus remainingLifetime. DestroyParticle must run
						// before the lifetime is zeroed, because it returns early on particles
						// whose remainingLifetime is already 0. Zeroing it then makes SetParticles
						// drop the particle.
						if (particles[i].startLifetime - particles[i].remainingLifetime > lifeDuration)
						{
							DestroyParticle(particles[i]);
							particles[i].remainingLifetime = 0f;
						}
					}
				}
				else if (!data.moveWithLevel && data.lifeEndCallBack)
				{
					float decel = Mathf.Max(0f, (1f + data.acceleration * Time.fixedDeltaTime));

					for (int i = 0; i < aliveParticlesCount; i++)
					{
						Vector3 velo =
							(targetFinder.GetNearestTargetPlayerPosition(particles[i].position)
							- particles[i].position).normalized * followSpeed;

						particles[i].velocity += velo;
						particles[i].velocity *= decel;

						if (particles[i].startLifetime - particles[i].remainingLifetime > lifeDuration)
						{
							DestroyParticle(particles[i]);
							particles[i].remainingLifetime = 0f;
						}
					}
				}
				else if (data.moveWithLevel && !data.lifeEndCallBack)
				{
					Vector3 moveFrame = new Vector3(0, levelManager.speed * Time.fixedDeltaTime, 0);
					float decel = Mathf.Max(0f, (1f + data.acceleration * Time.fixedDeltaTime));

					for (int i = 0; i < aliveParticlesCount; i++)
					{
						Vector3 velo =
							(targetFinder.GetNearestTargetPlayerPosition(particles[i].position)
							- particles[i].position).normalized * followSpeed;

						particles[i].position -= moveFrame;
						particles[i].velocity += velo;
						particles[i].velocity *= decel;
					}
				}
				else
				{
					float decel = Mathf.Max(0f, (1f + data.acceleration * Time.fixedDeltaTime));

					for (int i = 0; i < aliveParticlesCount; i++)
					{
						Vector3 velo =
							(targetFinder.GetNearestTargetPlayerPosition(particles[i].position)
							- particles[i].position).normalized * followSpeed;

						particles[i].velocity += velo;
						particles[i].velocity *= decel;
					}
				}
			}
			else
			{
				if (data.moveWithLevel && data.lifeEndCallBack)
				{
					Vector3 moveFrame = new Vector3(0, levelManager.speed * Time.fixedDeltaTime, 0);
					float decel = Mathf.Max(0f, (1f + data.acceleration * Time.fixedDeltaTime));

					for (int i = 0; i < aliveParticlesCount; i++)
					{
						particles[i].position -= moveFrame;
						particles[i].velocity *= decel;

						if (particles[i].startLifetime - particles[i].remainingLifetime > lifeDuration)
						{
							DestroyParticle(particles[i]);
							particles[i].remainingLifetime = 0f;
						}
					}
				}
				else if (!data.moveWithLevel && data.lifeEndCallBack)
				{
					float decel = Mathf.Max(0f, (1f + data.acceleration * Time.fixedDeltaTime));

					for (int i = 0; i < aliveParticlesCount; i++)
					{
						particles[i].velocity *= decel;

						if (particles[i].startLifetime - particles[i].remainingLifetime > lifeDuration)
						{
							DestroyParticle(particles[i]);
							particles[i].remainingLifetime = 0f;
						}
					}
				}
				else if (data.moveWithLevel && !data.lifeEndCallBack)
				{
					Vector3 moveFrame = new Vector3(0, levelManager.speed * Time.fixedDeltaTime, 0);
					float decel = Mathf.Max(0f, (1f + data.acceleration * Time.fixedDeltaTime));

					for (int i = 0; i < aliveParticlesCount; i++)
					{
						particles[i].position -= moveFrame;
						particles[i].velocity *= decel;
					}
				}
				else if(!data.moveWithLevel && !data.lifeEndCallBack)
				{
					float decel = Mathf.Max(0f, (1f + data.acceleration * Time.fixedDeltaTime));

					for (int i = 0; i < aliveParticlesCount; i++)
					{
						particles[i].velocity *= decel;
					}
				}
			}

			// Without this write-back, every change made in the loop would be lost.
			pSystem.SetParticles(particles, aliveParticlesCount);
		}
	}

	private void OnParticleCollision(GameObject other)
	{
		if (other.layer == 22) { return; }

		// GetCollisionEvents fills collisionEvents and returns the count i. j walks those events.
		for (int i = ParticlePhysicsExtensions.GetCollisionEvents(pSystem, other, collisionEvents), j = 0; j < i; j++)
		{
			Collision(other, collisionEvents[j]);
		}
	}


	/// <summary>
	/// The mask test holds when OR-ing the layer bit leaves the mask unchanged, meaning the bit was
	/// already set. For example, a mask of 0b100 with layer 2 passes. Effects below spawn whether
	/// or not damage was dealt.
	/// </summary>
	protected virtual void Collision(GameObject other, ParticleCollisionEvent particleCollisionEvent)
	{
		if (data.damageMask.value == (data.damageMask.value | 1 << other.layer))
		{
			IDamageable damageable = other.GetComponent<IDamageable>();

			if(damageable != null)
			{
				damageable.Hit(data.damages, data.hitType, owner);
			}
		}

		if(destroyFXPool != null)
		{
			destroyFXPool.ActivateAndSetPosition(particleCollisionEvent.intersection);
		}

		if(destroyParticleProjectilePool != null)
		{
			destroyParticleProjectilePool.Shoot(1, particleCollisionEvent.intersection);
		}
	}

	/// <summary>
	/// The particle arrives as a copy. The guard stops particles that have already expired from
	/// spawning effects a second time.
	/// </summary>
	protected virtual void DestroyParticle(ParticleSystem.Particle particle)
	{
		if(particle.remainingLifetime <= 0f) { return; }

		if (destroyFXPool != null)
		{
			destroyFXPool.ActivateAndSetPosition(particle.position);
		}

		if(destroyParticleProjectilePool != null)
		{
			destroyParticleProjectilePool.Shoot(1, particle.position);
		}
	}

	public void OnPlayerDeath()
	{
		// Removes every particle at once, with no destroy effects.
		pSystem.Clear();
	}

	/// <summary>
	/// Runs every live particle through DestroyParticle, then zeroes each lifetime so SetParticles
	/// removes it.
	/// </summary>
	public void OnDestroyProjectiles()
	{
		if (pSystem.IsAlive())
		{
			int aliveParticlesCount = pSystem.GetParticles(particles);

			for (int i = 0; i < aliveParticlesCount; i++)
			{
				DestroyParticle(particles[i]);
				particles[i].remainingLifetime = 0;
			}

			pSystem.SetParticles(particles, aliveParticlesCount);
		}
	}
}
