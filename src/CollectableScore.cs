/*
 * Spawns a burst of particles, one per score point, that scroll down with the level; once a
 * particle touches a player, the particles are pulled into that player over a set time and the
 * score is credited through ScoreManager. ScoreManager pools these objects and calls Initialize
 * once per object. On each reuse it places the object, sets score, activates it and then calls
 * Enable. Enable starts DisableCoroutine, which arms particle collision after a short delay and
 * deactivates the object once the particles are gone. OnParticleCollision starts the absorption
 * coroutine, and the handle of that coroutine is shared so absorption never runs twice and
 * deactivation waits for it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CollectableScore : MonoBehaviour
{
	public void Initialize()
	{
		this.levelManager = GameManager.instance.levelManager;
		this.scoreManager = GameManager.instance.scoreManager;
		this.collisionModule = this.pSystem.collision;
		this.trsf = base.transform;
	}

	/// <summary>
	/// Must be called after the object is active, because it starts a coroutine. The death
	/// subscription made here is removed again in OnDisable.
	/// </summary>
	public void Enable()
	{
		PlayersManager.OnDeath += this.OnPlayerDeath;
		this.collisionModule.enabled = false;
		ParticleSystem.MainModule main = this.pSystem.main;
		main.startLifetime = this.particlesDuration;
		// Start speed is random between 0 and the score capped at 20, so a score of 35 gives
		// speeds up to 20.
		main.startSpeed = new ParticleSystem.MinMaxCurve(0f, Mathf.Clamp((float)this.score, 0f, 20f));
		// The buffer is reallocated only when it is too small for this score, so a reused object
		// keeps a larger buffer.
		if (this.particles == null || this.particles.Length < this.score)
		{
			this.particles = new ParticleSystem.Particle[this.score];
		}
		this.pSystem.Emit(this.score);
		// Deactivating the object stops a running absorption without clearing this handle, so it
		// is cleared here; otherwise DisableCoroutine would wait on a stale handle forever.
		this.moveParticlesTowardPlayerCoroutine = null;
		base.StartCoroutine(this.DisableCoroutine());
	}

	private void OnDisable()
	{
		PlayersManager.OnDeath -= this.OnPlayerDeath;
	}

	public void OnPlayerDeath()
	{
		base.gameObject.SetActive(false);
	}

	private void Update()
	{
		// Drifts downward in local space at the level's scroll speed every frame.
		this.trsf.localPosition += -Vector3.up * this.levelManager.speed * Time.deltaTime;
	}

	/// <summary>
	/// Turning collision back on lets a later player contact start a new absorption. Clearing the
	/// handle lets DisableCoroutine finish.
	/// </summary>
	private void CancelAbsorbtion()
	{
		this.moveParticlesTowardPlayerCoroutine = null;
		this.collisionModule.enabled = true;
	}

	private IEnumerator MoveParticlesTowardPlayerCoroutine(PlayerManager player)
	{
		bool currentPlayerSwitchStat = player.switchStat;
		int nParticles = this.pSystem.GetParticles(this.particles);
		float timer = 0f;
		// Start positions are kept so each frame lerps from the original point instead of
		// compounding from the previous frame.
		Vector3[] particlesStartPositions = new Vector3[nParticles];
		for (int i = 0; i < nParticles; i++)
		{
			particlesStartPositions[i] = this.particles[i].position;
		}
		while (timer < this.absortionDuration)
		{
			if (!player.isReady)
			{
				this.CancelAbsorbtion();
				yield break;
			}
			// When the player changes layer, the whole collectable shifts by layersDistance so the
			// particles follow into that layer.
			if (currentPlayerSwitchStat != player.switchStat)
			{
				currentPlayerSwitchStat = player.switchStat;
				if (currentPlayerSwitchStat)
				{
					this.trsf.localPosition -= LevelManager.layersDistance;
				}
				else
				{
					this.trsf.localPosition += LevelManager.layersDistance;
				}
			}
			// The target is recomputed every frame as the player moves; at t = 0.5 each particle
			// sits halfway between its start and the player.
			Vector3 position = this.trsf.InverseTransformPoint(player.trsf.localPosition);
			float t = timer / this.absortionDuration;
			for (int j = 0; j < nParticles; j++)
			{
				this.particles[j].position = Vector3.Lerp(particlesStartPositions[j], position, t);
			}
			this.pSystem.SetParticles(this.particles, nParticles);
			timer += Time.deltaTime;
			yield return null;
		}
		// The loop checks readiness before yielding, so the last frame is checked again here
		// before the score is credited.
		if (!player.isReady)
		{
			this.CancelAbsorbtion();
		}
		else
		{
			this.scoreManager.AddToScore((long)this.score, player.playerIndex);
			base.gameObject.SetActive(false);
		}
		yield break;
	}

	private IEnumerator DisableCoroutine()
	{
		// Collision stays off for the first 0.25 seconds after emission, so particles cannot be
		// absorbed the moment they appear.
		yield return CollectableScore.waitBeforeColliderActivation;
		this.collisionModule.enabled = true;
		while (this.pSystem.IsAlive(false))
		{
			yield return null;
		}
		// Even after all particles have died, deactivation waits for a running absorption so its
		// score still gets credited.
		while (this.moveParticlesTowardPlayerCoroutine != null)
		{
			yield return null;
		}
		base.gameObject.SetActive(false);
		yield break;
	}

	private void OnParticleCollision(GameObject other)
	{
		PlayerManager component = other.GetComponent<PlayerManager>();
		if (component == null)
		{
			return;
		}
		// Collision is switched off as absorption starts, so other particle hits cannot start a
		// second absorption.
		if (this.moveParticlesTowardPlayerCoroutine == null)
		{
			this.collisionModule.enabled = false;
			this.moveParticlesTowardPlayerCoroutine = base.StartCoroutine(this.MoveParticlesTowardPlayerCoroutine(component));
		}
	}

	public Transform trsf;

	public int score;

	[SerializeField]
	private ParticleSystem pSystem;

	[SerializeField]
	private float absortionDuration;

	[SerializeField]
	private float particlesDuration;

	private ParticleSystem.Particle[] particles;

	private Coroutine moveParticlesTowardPlayerCoroutine;

	private ScoreManager scoreManager;

	private LevelManager levelManager;

	private ParticleSystem.CollisionModule collisionModule;

	private static WaitForSeconds waitBeforeColliderActivation = new WaitForSeconds(0.25f);
}
