/*
 * Caches one initialized ParticleProjectile instance per prefab name and owner, so every emitter
 * of the same kind and owner shares one particle system.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParticleProjectilePool : MonoBehaviour
{
	private Dictionary<string, ParticleProjectile> particleProjectilePool = new Dictionary<string, ParticleProjectile>();

	public ParticleProjectile GetParticleProjectile(ParticleProjectile _particleProjectile, Owner _owner)
	{
		if (_particleProjectile != null)
		{
			ParticleProjectile projectile;
			string name = _particleProjectile.gameObject.name;

			if(_owner != Owner.none)
			{
				// Key is the prefab name, with "_" and the owner appended unless the owner is
				// none.
				name += "_" + _owner.ToString();
			}

			if (particleProjectilePool.TryGetValue(name, out projectile))
			{
				return projectile;
			}
			else
			{
				// A new instance is parented to the pool and initialized before it is cached. It
				// is renamed to its key so RemoveParticleProjectile can find it by gameObject
				// name.
				projectile = Instantiate(_particleProjectile, transform);
				projectile.Initialize(_owner);
				projectile.gameObject.name = name;

				particleProjectilePool.Add(name, projectile);

				return projectile;
			}
		}
		return null;
	}

	/// <summary>
	/// Looks up the cached instance by name, destroys it and removes its entry. Objects whose name
	/// is not a key are left alone.
	/// </summary>
	public void RemoveParticleProjectile(ParticleProjectile particleProjectile)
	{
		if(particleProjectile != null)
		{
			ParticleProjectile dicoPart = null;

			if (particleProjectilePool.TryGetValue(particleProjectile.gameObject.name, out dicoPart))
			{
				Destroy(dicoPart.gameObject);
				particleProjectilePool.Remove(particleProjectile.gameObject.name);
			}
		}
	}
}
