/*
 * Shows or hides a group of sprites as the zone's combined state changes, fading their color
 * between OnColor and OffColor. Sprites are activated before a fade in and deactivated only after
 * a fade out, so the fade stays visible. currentColor keeps the last applied color so an
 * interrupted fade restarts from it rather than from a fixed end.
 */
using System.Collections;
using UnityEngine;

public sealed class ActivableHitZone : ActivableBase
{
	[SerializeField]
	private SpriteRenderer[] spriteRenderers;
	
	[SerializeField]
	private float animationDuration;
	[SerializeField]
	private SoundData OnSound;
	[SerializeField]
	private SoundData OffSound;
	[SerializeField]
	private Color OnColor;
	[SerializeField]
	private Color OffColor;

	private Color currentColor;

	private Coroutine activateCoroutine;

	public override void SetInitialStat(ActivationType activationType)
	{
		base.SetInitialStat(activationType);
		
		if(currentStat == onStat)
		{
			for(int i = 0; i < spriteRenderers.Length; i++)
			{
				spriteRenderers[i].gameObject.SetActive(true);
				spriteRenderers[i].color = OnColor;

				// Set inside the loop, so with an empty sprite array currentColor keeps its
				// previous value.
				currentColor = OnColor;
			}
		}
		else
		{
			for(int i = 0; i < spriteRenderers.Length; i++)
			{
				spriteRenderers[i].gameObject.SetActive(false);
				spriteRenderers[i].color = OffColor;
				
				currentColor = OffColor;
			}
		}
	}

	public override void Activate(ActivationType activationType)
	{
		bool lastStat = currentStat;
		base.Activate(activationType);
		
		// Only a real state change restarts the fade; the old one is stopped so they don't
		// overwrite each other.
		if(lastStat != currentStat)
		{
			if(activateCoroutine != null)
			{
				StopCoroutine(activateCoroutine);
			}
			activateCoroutine = StartCoroutine(ActivateCoroutine());
		}
	}

	private IEnumerator ActivateCoroutine()
	{
		Color startColor = currentColor;
		Color endColor;
		if(currentStat == onStat)
		{
			SoundPlayer.instance.PlaySound(OnSound);

			endColor = OnColor;

			for(int i = 0; i < spriteRenderers.Length; i++)
			{
				spriteRenderers[i].gameObject.SetActive(true);
			}
		}
		else
		{
			SoundPlayer.instance.PlaySound(OffSound);

			endColor = OffColor;
		}

		float value = 0;
		while(value < 1)
		{
			// Advances once per rendered frame; example: a 0.5 s duration at 60 frames per second
			// takes about 30 frames.
			currentColor = Color.Lerp(startColor, endColor, value);

			for(int i = 0; i < spriteRenderers.Length; i++)
			{
				spriteRenderers[i].color = currentColor;
			}
			
			yield return null;
			
			value += Time.deltaTime / animationDuration;
		}

		// The loop exits before reaching 1, so the exact end color is applied here.
		for(int i = 0; i < spriteRenderers.Length; i++)
		{
			spriteRenderers[i].color = endColor;
		}

		// Sprites are hidden only when the fade ended in the off state.
		if(currentStat != onStat)
		{
			for(int i = 0; i < spriteRenderers.Length; i++)
			{
				spriteRenderers[i].gameObject.SetActive(false);
			}
		}

		activateCoroutine = null;
	}
}
