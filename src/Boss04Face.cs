/*
 * Handles one boss face. Its hits feed the boss life gauge and are copied to a paired mirror face,
 * and coroutines animate its spawn, hit flash, destruction and final destruction. The second
 * renderer's color is used as a packed parameter set: glitch in red, sprite id in green and blue,
 * and opacity in alpha, cached in faceSpriteColor. Colliders follow the face's rotation through
 * FixBoss04FaceColliderBug.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;

public class Boss04Face : BossPartBase
{
	[HideInInspector] public Coroutine destroyFaceCoroutine;
	[SerializeField] private RandomSoundData voiceRandomSound = null;
	[SerializeField] private RandomSoundData voiceDeathRandomSound = null;
	[SerializeField] private float destroyFaceGlitchDuration = 0f;
	[SerializeField] private float destroyFaceEndGlitchDuration = 0f;
	[SerializeField] private FixBoss04FaceColliderBug fixBoss04FaceColliderBug = null;
	/// <summary>
	/// Random.Range(0, 4) on ints excludes 4, so each axis picks one of these four values, giving
	/// 16 face combinations.
	/// </summary>
	private static float[] randomFaces = new float[] { 0f, 0.25f, 0.5f, 0.75f };
	private static Vector2 hitID = new Vector2(0f, 0f);
	private static Vector2 deadID = new Vector2(0.5f, 0f);

	[HideInInspector] public bool phase2Vulnerable;
	[HideInInspector] public Boss04Shield shield;
	public Vector2 spriteID;
	public Vector3 angle;
	public Vector3 position;
	public Boss04Face mirrorFace;
	public int[] weaponIndexs;
	public int inactiveWeaponIndex;
	private Color faceSpriteColor;


	public override void Enable(bool spawn)
	{
		base.Enable(spawn);
		SetFaceSpriteEffect(0f, 0f);
		phase2Vulnerable = false;
	}

	public void SetFaceSprite(Vector2 id)
	{
		Color c = spriteRenderers[1].color;
		faceSpriteColor = new Color(c.r, id.x, id.y, c.a);
		spriteRenderers[1].color = faceSpriteColor;
	}

	/// <summary>
	/// With switchStat set, the face counts as facing when its forward axis is within 60 degrees of
	/// world +Z (dot above 0.5). Otherwise it must be within 60 degrees of -Z.
	/// </summary>
	public bool IsFacing()
	{
		float dot = Vector3.Dot(trsf.forward, new Vector3(0f, 0f, 1f));
		if (switchStat)
		{
			if (dot > 0.5f)
				return true;
			return false;
		}

		if (dot < -0.5f)
			return true;
		return false;
	}

	private void SetRandomFaceSprite()
	{
		SetFaceSprite(new Vector2(randomFaces[Random.Range(0, 4)], randomFaces[Random.Range(0, 4)]));
	}

	private void SetFaceSpriteEffect(float glitch, float alpha)
	{
		Color c = spriteRenderers[1].color;
		faceSpriteColor = new Color(glitch, c.g, c.b, alpha);
		spriteRenderers[1].color = faceSpriteColor;
	}

	public override void Hit(int damages, HitType hitType, Owner owner)
	{
		// While vulnerable in phase 2, hits skip CheckHit and this face's own life, and go
		// straight to the boss gauge and death check.
		if (phase2Vulnerable)
		{
			boss.UpdateBossLifeGauge(damages);
			boss.CheckIfDead(owner);
			if (hitCoroutine != null)
				StopCoroutine(hitCoroutine);
			hitCoroutine = StartCoroutine(HitCouroutine());
			return;
		}

		if (!CheckHit(hitType))
			return;

		ApplyHit(damages, hitType, owner);
		mirrorFace.MirrorHit(damages);
	}

	/// <summary>
	/// Copies damage onto the paired face without calling back, so the pair does not loop. Overflow
	/// is trimmed before the gauge update: with 3 life left and 5 damage, life drops to -2, damages
	/// becomes 3 and life clamps to 0.
	/// </summary>
	public void MirrorHit(int damages)
    {
		currentLife -= damages;
		if (currentLife <= 0)
		{
			damages += currentLife;
			currentLife = 0;
			isActive = false;
			SetFaceSprite(hitID);
		}
		boss.UpdateBossLifeGauge(damages);
	}

	public void PlayVoice()
	{
		SoundPlayer.instance.PlayRandomSound(voiceRandomSound);
	}

	/// <summary>
	/// Enabling only starts the orientation-driven collider component. Disabling also disables the
	/// base colliders, and the component's OnDisable turns its box collider off.
	/// </summary>
	public override void EnableColliders(bool enable)
	{
		fixBoss04FaceColliderBug.enabled = enable;
		if (!enable)
			base.EnableColliders(enable);
	}

	#region coroutines

	protected override IEnumerator HitCouroutine()
	{
		spriteRenderers[0].color = new Color(1f, currentSpritesColor.g, currentSpritesColor.b, 1f);
		spriteRenderers[1].color = new Color(1f, faceSpriteColor.g, faceSpriteColor.b, faceSpriteColor.a);
		yield return waitHit;
		spriteRenderers[0].color = new Color(0f, currentSpritesColor.g, currentSpritesColor.b, 1f);
		spriteRenderers[1].color = new Color(0f, faceSpriteColor.g, faceSpriteColor.b, faceSpriteColor.a);
	}

	protected override IEnumerator SpawnCoroutine()
	{
		spawning = true;

		if (boss.startingPhase == 2)
			SetFaceSprite(hitID);
		else
			SetFaceSprite(spriteID);

		// Spawn runs in two equal halves: glitch and opacity rise from 0 to 1, then glitch falls
		// back at full opacity. A spawnDuration of 2 gives 1 second per half.
		float spawnHalfDuration = spawnDuration / 2f;
		float lerp = 0f;
		while (lerp < 1f)
		{
			SetFaceSpriteEffect(lerp, lerp);
			yield return null;
			lerp += Time.deltaTime / spawnHalfDuration;
		}

		lerp = 1f;
		while (lerp >= 0f)
		{
			SetFaceSpriteEffect(lerp, 1f);
			yield return null;
			lerp -= Time.deltaTime / spawnHalfDuration;
		}
		SetFaceSpriteEffect(0f, 1f);
		EnableColliders(true);
		spawning = false;
	}

	/// <summary>
	/// dying stays true until both the destruction data and the face glitch have ended. The wait
	/// relies on DestroyFaceCoroutine clearing its own handle as its last step.
	/// </summary>
	protected override IEnumerator DestroyCoroutine(Owner owner)
	{
		isActive = false;
		dying = true;
		OnDeath();
		destroyFaceCoroutine = StartCoroutine(DestroyFaceCoroutine(destroyFaceGlitchDuration, destroyFaceEndGlitchDuration));
		yield return StartCoroutine(boss.PlayDestructionDataCoroutine(bossDestructionDatas, bossDestructionTransform, null, overClockBonus, owner, true));

		while (destroyFaceCoroutine != null)
		{
			yield return null;
		}

		dying = false;
	}

	public IEnumerator DestroyFaceCoroutine(float glitchDuration, float endGlitchDuration)
    {
		float glitchTimer = 0f;
		float lerp = 0f;
		while (lerp < 1f)
		{
			SetFaceSpriteEffect(lerp, 1f);

			// A random face and death voice are swapped in about every quarter second, with the
			// first swap after about 0.25 seconds.
			if (glitchTimer > 0.25f)
			{
				glitchTimer = 0f;
				SetRandomFaceSprite();
				SoundPlayer.instance.PlayRandomSound(voiceDeathRandomSound);
			}
			glitchTimer += Time.deltaTime;

			yield return null;
			lerp += Time.deltaTime / glitchDuration;
		}

		SetFaceSprite(hitID);

		lerp = 1f;
		while (lerp >= 0f)
		{
			SetFaceSpriteEffect(lerp, 1f);
			yield return null;
			lerp -= Time.deltaTime / endGlitchDuration;
		}

		SetFaceSpriteEffect(0f, 1f);

		destroyFaceCoroutine = null;
	}

	/// <summary>
	/// Runs in three stages. Over duration1 the glitch ramps up and the first renderer goes from
	/// black to red with random faces. Duration2 holds the dead sprite. Over duration3 the face and
	/// the red fade to transparent.
	/// </summary>
	public IEnumerator FinalDestructionCoroutine(float duration1, float duration2, float duration3)
	{
		EnableColliders(false);

		float glitchTimer = 0f;
		Color c1 = new Color(0f, 0f, 0f, 1f);
		Color c2 = new Color(1f, 0f, 0f, 1f);
		Color c3 = new Color(1f, 0f, 0f, 0f);
		float lerp = 0f;
		while (lerp < 1f)
		{
			SetFaceSpriteEffect(lerp, 1f);
			spriteRenderers[0].color = Color.Lerp(c1, c2, lerp);

			if (glitchTimer > 0.25f)
			{
				glitchTimer = 0f;
				SetRandomFaceSprite();
				SoundPlayer.instance.PlayRandomSound(voiceDeathRandomSound);
			}
			glitchTimer += Time.deltaTime;

			yield return null;
			lerp += Time.deltaTime / duration1;
		}

		SetFaceSpriteEffect(1f, 1f);
		spriteRenderers[0].color = c2;
		SetFaceSprite(deadID);
		yield return new WaitForSeconds(duration2);

		lerp = 0;
		while (lerp < 1f)
		{
			SetFaceSpriteEffect(1f, 1f - lerp);
			spriteRenderers[0].color = Color.Lerp(c2, c3, lerp);
			yield return null;
			lerp += Time.deltaTime / duration3;
		}

		spriteRenderers[0].color = c3;
		SetFaceSpriteEffect(1f, 0f);
	}

	#endregion
}
