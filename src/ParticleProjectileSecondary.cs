/*
 * Adds a second emitter on top of ParticleProjectile. The emitter is fetched from the pool in
 * Initialize for the same owner. It fires when a particle hits a bounce layer and, if emitOnDeath
 * is set, when a particle is destroyed. Collision first runs the base damage and effects, then
 * chooses the emission direction by bounceType.
 */
using UnityEngine;

public sealed class ParticleProjectileSecondary : ParticleProjectile
{

	[SerializeField] private ParticleProjectileSecondaryData secondaryData;

	private ParticleProjectile secondaryParticleProjectilePool;

	public override void Initialize(Owner _owner)
	{
		base.Initialize(_owner);

		if (secondaryData.secondaryParticleProjectile != null)
		{
			secondaryParticleProjectilePool = GameManager.instance.particleProjectilePool.GetParticleProjectile(secondaryData.secondaryParticleProjectile, owner);
		}
	}

	protected override void Collision(GameObject other, ParticleCollisionEvent particleCollisionEvent)
	{
		base.Collision(other, particleCollisionEvent);

		if (secondaryData.bounceLayerMask.value == (secondaryData.bounceLayerMask.value | 1 << other.layer))
		{
			if (secondaryData.bounceType == BounceType.none)
			{
				// New particles start 0.1 along the surface normal so they don't begin inside the
				// surface.
				Vector3 dir = particleCollisionEvent.normal;

				// With no bounce, the secondary burst carries on along the incoming velocity.
				secondaryParticleProjectilePool.Shoot(
					secondaryData.emitCount, 
					particleCollisionEvent.intersection +(dir)*0.1f, 
					particleCollisionEvent.velocity);
			}
			else if (secondaryData.bounceType == BounceType.normal)
			{
				Vector3 dir = particleCollisionEvent.normal;

				secondaryParticleProjectilePool.Shoot(
					secondaryData.emitCount, 
					particleCollisionEvent.intersection + (dir) * 0.1f, 
					dir);
			}
			else
			{
				// Reflects the incoming direction as d - 2(n·d)n. For d=(0.6,-0.8,0) and
				// n=(0,1,0), prod is -0.8 and the result is (0.6,0.8,0). A head-on hit such as
				// d=(0,-1,0) gives prod -1, which fails the -0.99 test, so nothing is emitted.
				Vector3 dirv = particleCollisionEvent.velocity.normalized;
				Vector3 norm = particleCollisionEvent.normal;

				float prod = Vector3.Dot(norm, dirv);

				if (prod >= -0.99f)
				{
					Vector3 dir = dirv - 2 * norm * prod;

					secondaryParticleProjectilePool.Shoot(
					secondaryData.emitCount, 
					particleCollisionEvent.intersection + (dir) * 0.1f, 
					dir);
				}
			}
		}
	}

	protected override void DestroyParticle(ParticleSystem.Particle particle)
	{
		// This repeats the base guard because the emitOnDeath emission below would otherwise still
		// run for expired particles.
		if (particle.remainingLifetime <= 0f) { return; }

		base.DestroyParticle(particle);

		if (secondaryData.emitOnDeath)
		{
			secondaryParticleProjectilePool.Shoot(secondaryData.emitCount, particle.position, particle.velocity);
		}
	}
}
