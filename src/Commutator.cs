/*
 * A switch that flips when enough hit damage accumulates and pushes its state to the ActivableBase
 * objects it's wired to. Initialize registers it with those targets (except for swap) and picks
 * its colors; Enable then calls SetStat to apply the starting state. Hit adds damage only while
 * the switch is extended and no toggle cooldown runs; reaching activationDamages flips currentStat
 * (except for swap), starts a short cooldown coroutine and calls Activate on every target. Between
 * hits Update drains the damage and shades the light toward the other state's color. A separate
 * coroutine slides the switch between its on and off positions and sets isActivated, the collider
 * and the sprites.
 */
using System.Collections;
using UnityEngine;

public class Commutator : LevelComponent, IDamageable
{
	[SerializeField]
	private CommutatorData data;
	[SerializeField]
	private ActivableBase[] activableBases;
	
	[SerializeField]
	private bool initialStat;
	
	[SerializeField]
	private Transform commutatorTransform;
	[SerializeField]
	private Collider2D commutatorCollider;
	[SerializeField]
	private SpriteRenderer lightSprite;
	[SerializeField]
	private SpriteRenderer glowSprite;

	[SerializeField]
	private GameObject[] linksOn;
	[SerializeField]
	private GameObject[] linksOff;

	private float totalDamages = 0;
	private bool currentStat = false;
	private bool isActivated;
	private Coroutine activateCommutatorCoroutine;
	private Coroutine setCommutatorActivableCoroutine;

	private Transform fxPosition;

	private Color onColor;
	private Color offColor;

	public override void Initialize()
	{
		data.Setup();

		fxPosition = glowSprite.transform;

		// With swap the targets aren't registered, since ActivableBase then toggles without
		// reading its commutator list.
		if(data.activationType != ActivationType.swap)
		{
			for(int i = 0; i < activableBases.Length; i++)
			{
				activableBases[i].AddCommutator(this);
			}

			if(linksOn.Length == 0)
			{
				// Without links the color is halved; example: (1, 1, 0, 1) becomes (0.5, 0.5, 0,
				// 0.5), alpha included.
				onColor = data.onColor * 0.5f;
			}
			else
			{
				onColor = data.onColor;
			}

			if(linksOff.Length == 0)
			{
				offColor = data.offColor * 0.5f;
			}
			else
			{
				offColor = data.offColor;
			}
		}
		else
		{
			onColor = data.onColor;
			offColor = data.offColor;
		}
	}

	public override void Enable()
	{
		SetStat(initialStat, data.startActivated, true);
	}

	public void SetStat(bool stat, bool activable, bool initial)
	{
		// Handles are nulled along with stopping all coroutines so Hit, Update and
		// SetCommutatorActivable don't treat stopped coroutines as running.
		activateCommutatorCoroutine = null;
		setCommutatorActivableCoroutine = null;
		StopAllCoroutines();

		// Any partial damage is discarded when the state is set directly.
		totalDamages = 0;
		currentStat = stat;

		if(currentStat)
		{
			glowSprite.color = onColor * data.glowColorMultiplier;
			lightSprite.color = onColor;
		}
		else
		{
			glowSprite.color = offColor * data.glowColorMultiplier;
			lightSprite.color = offColor;
		}

		// The initial call uses SetInitialStat so targets snap to their state instead of
		// animating.
		if(initial)
		{
			for(int i = 0; i < activableBases.Length; i++)
			{
				activableBases[i].SetInitialStat(data.activationType);
			}
		}
		else
		{
			for(int i = 0; i < activableBases.Length; i++)
			{
				activableBases[i].Activate(data.activationType);
			}
		}

		if(data.activationType != ActivationType.swap)
		{
			for(int i = 0; i < linksOn.Length; i++)
			{
				linksOn[i].SetActive(currentStat);
			}

			for(int i = 0; i < linksOff.Length; i++)
			{
				linksOff[i].SetActive(!currentStat);
			}
		}

		// initial is passed as immediate, so on Enable the switch snaps into place even if
		// isActivated already matches.
		SetCommutatorActivable(activable, initial);
	}

	public override void Activate()
	{
		// Toggles whether the switch can be hit, not its on/off state.
		SetCommutatorActivable(!isActivated, false);
	}

	public bool GetCurrentStat()
	{
		return currentStat;
	}

	public Color GetOnColor()
	{
		return onColor;
	}

	public Color GetOffColor()
	{
		return offColor;
	}

	private void Update()
	{
		// No drain during the toggle cooldown; that coroutine resets the damage itself.
		if(activateCommutatorCoroutine == null)
		{
			// The drain stops at zero.
			if(totalDamages > 0)
			{
				totalDamages = Mathf.Max(0f, totalDamages - data.deactivationSpeed * Time.deltaTime);

				Color color;
				if(currentStat)
				{
					// Example: activationDamages 10 and totalDamages 5 gives a color halfway to
					// the other state's color.
					color = Color.Lerp(onColor, offColor, totalDamages / data.activationDamages);
					glowSprite.color = color * data.glowColorMultiplier;
					lightSprite.color = color;
				}
				else
				{
					color = Color.Lerp(offColor, onColor, totalDamages / data.activationDamages);
					glowSprite.color = color * data.glowColorMultiplier;
					lightSprite.color = color;
				}
			}
		}
	}

	public void Hit(int damages, HitType hitType, Owner owner)
	{
		// Hits are ignored while retracted or during the cooldown after a toggle.
		if(!isActivated)
		{
			return;
		}

		if(activateCommutatorCoroutine != null)
		{
			return;
		}

		totalDamages += damages;

		if(totalDamages >= data.activationDamages)
		{
			// Clamped so the color ratio in Update never exceeds 1.
			totalDamages = data.activationDamages;

			// With swap currentStat never changes; the targets toggle instead.
			if(data.activationType != ActivationType.swap)
			{
				currentStat = !currentStat;
			}

			// The coroutine runs up to its first yield here, so FX and colors are set before the
			// targets react.
			activateCommutatorCoroutine = StartCoroutine(ActivateCommutatorCoroutine(currentStat));

			ActivateCommutator();
		}
	}

	private void SetCommutatorActivable(bool on, bool immediate)
	{
		// Already in the requested state: nothing to do unless an immediate snap is asked for.
		if(on == isActivated && !immediate)
		{
			return;
		}
		
		if(setCommutatorActivableCoroutine != null)
		{
			StopCoroutine(setCommutatorActivableCoroutine);
		}
		setCommutatorActivableCoroutine = StartCoroutine(SetCommutatorActivableCoroutine(on, immediate));
	}

	private void ActivateCommutator()
	{
		for(int i = 0; i < activableBases.Length; i++)
		{
			activableBases[i].Activate(data.activationType);
		}

		for(int i = 0; i < linksOn.Length; i++)
		{
			linksOn[i].SetActive(currentStat);
		}

		for(int i = 0; i < linksOff.Length; i++)
		{
			linksOff[i].SetActive(!currentStat);
		}
	}

	private IEnumerator ActivateCommutatorCoroutine(bool stat)
	{
		if(stat)
		{
			if(data.FXPoolOn != null)
			{
				data.FXPoolOn.ActivateAndSetPosition(fxPosition.position);
			}

			glowSprite.color = onColor * data.glowColorMultiplier;
			lightSprite.color = onColor;
		}
		else
		{
			if(data.FXPoolOff != null)
			{
				data.FXPoolOff.ActivateAndSetPosition(fxPosition.position);
			}
			
			glowSprite.color = offColor * data.glowColorMultiplier;
			lightSprite.color = offColor;
		}

		// During this wait Hit ignores damage and Update doesn't drain.
		yield return new WaitForSeconds(data.waitAfterAnimation);

		// Damage is cleared only after the wait, so the light keeps the full color until then.
		totalDamages = 0;

		activateCommutatorCoroutine = null;
	}

	private IEnumerator SetCommutatorActivableCoroutine(bool on, bool immediate)
	{
		WaitForFixedUpdate wait = new WaitForFixedUpdate();

		Vector3 startPosition = commutatorTransform.localPosition;
		Vector3 endPosition;
		float value;

		if(on)
		{
			endPosition = data.onPosition;

			if(!immediate)
			{
				SoundPlayer.instance.PlaySound(data.moveSound);

				value = 0;
				while(value < 1)
				{
					// Smoothstep easing (3v² − 2v³); value grows by four times the fixed step, so
					// with a 0.02 step the slide takes 13 steps.
					commutatorTransform.localPosition = Vector3.Lerp(startPosition, endPosition, (value * value) * (3f - 2f * value));
					yield return wait;
					
					value += Time.fixedDeltaTime * 4;
				}
			}
			commutatorTransform.localPosition = endPosition;

			// The switch becomes hittable only after the slide finishes.
			isActivated = true;
			commutatorCollider.enabled = true;
			glowSprite.enabled = true;
			lightSprite.enabled = true;
		}
		else
		{
			endPosition = data.offPosition;

			// Going off, it stops being hittable and visible at once, before the slide.
			isActivated = false;
			commutatorCollider.enabled = false;
			glowSprite.enabled = false;
			lightSprite.enabled = false;

			if(!immediate)
			{
				SoundPlayer.instance.PlaySound(data.moveSound);

				value = 0;
				while(value < 1)
				{
					commutatorTransform.localPosition = Vector3.Lerp(startPosition, endPosition, (value * value) * (3f - 2f * value));
					yield return wait;
					
					value += Time.fixedDeltaTime * 4;
				}
			}
			commutatorTransform.localPosition = endPosition;
		}
	}

	private void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.yellow;

		for(int i = 0; i < activableBases.Length; i++)
		{
			Gizmos.DrawLine(transform.position, activableBases[i].transform.position);
		}
	}
}
