/*
 * A boss shield part drawn through a MaterialPropertyBlock on a plain Renderer instead of sprite
 * renderers. Color and damage amount go to shader properties, and they reach the renderer only
 * when SetSpriteRenderersColor pushes the block. Initialize must run before Enable because it
 * creates the block.
 */
using UnityEngine;
using System.Collections;

public class Boss04Shield : BossPartBase
{
	[SerializeField] private ParticleSystem[] hitFXs = null;
	[SerializeField] private SoundData hitSound = null;
	[SerializeField] private Color damageColor;

	private Renderer rdr;
	private MaterialPropertyBlock materialPropertyBlock;
	private int damagesID;
	private int colorID;

	public override int Initialize(BossBase parentPoss)
	{
		rdr = GetComponent<Renderer>();
		materialPropertyBlock = new MaterialPropertyBlock();

		damagesID = Shader.PropertyToID("_Damages");
		colorID = Shader.PropertyToID("_Color");
		rdr.GetPropertyBlock(materialPropertyBlock);

		return base.Initialize(parentPoss);
    }

	public override void Enable(bool spawn)
	{
		materialPropertyBlock.SetFloat(damagesID, 0f);
		base.Enable(spawn);
	}

	public override void SetSpriteRenderersColor(Color c)
	{
		currentSpritesColor = c;
		materialPropertyBlock.SetColor(colorID, c);
		rdr.SetPropertyBlock(materialPropertyBlock);
	}

	protected override IEnumerator HitCouroutine()
	{
		SoundPlayer.instance.PlaySound(hitSound);
		for (int i = 0; i < hitFXs.Length; i++)
		{
			hitFXs[i].Play(false);
		}
		// The damage fraction drives both the shader and the tint. With start 100 and current 25
		// it is 0.75, so the color sits 75% of the way to damageColor and is kept opaque.
		float t = 1f - (float)currentLife / (float)startLife;
		materialPropertyBlock.SetFloat(damagesID, (1f - (float)currentLife / (float)startLife));

		Color c = Color.Lerp(startingColor, damageColor, t);
		c.a = 1f;
		SetSpriteRenderersColor(c);
		yield return waitHit;
	}

	protected override IEnumerator SpawnCoroutine()
	{
		spawning = true;
		// Fades only the alpha, from 0 to 1 over spawnDuration. Colliders come on after the fade.
		if (spawnSound != null)
			SoundPlayer.instance.PlaySound(spawnSound);

		float lerp = 0f;
		while (lerp < 1f)
		{
			SetSpriteRenderersColor(new Color(currentSpritesColor.r, currentSpritesColor.g, currentSpritesColor.b, lerp));
			yield return null;
			lerp += Time.deltaTime / spawnDuration;
		}
		SetSpriteRenderersColor(new Color(currentSpritesColor.r, currentSpritesColor.g, currentSpritesColor.b, 1f));
		EnableColliders(true);
		spawning = false;
	}

	protected override void OnDeath()
	{
		// Collectables drop only when the players' switch state matches this shield's switchStat.
		if (GameManager.instance.playersSwitchManager.GetSwitchStat() == switchStat)
			GameManager.instance.dropManager.SpawnCollectables(bossDestructionTransform.position, collectableDropData);
	}
}
