/*
 * Drives one player's overclock visuals: a gauge whose value is carried in the red channel of its
 * image color, a set of border images whose alpha fades between levels, and a burst of shaking
 * text. Border fades share one coroutine handle and the overclockBorderColor field, so starting a
 * new fade stops the one running. The usual order is EnableOverClock (borders to half alpha), then
 * ActivateOverClock (full alpha), then EndOverClock (fade out and hide); ResetComponent returns
 * everything to the hidden state at once.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OverClockUI : MonoBehaviour
{
	[SerializeField]
	private Image overClockGauge;

	[SerializeField]
	private RawImage[] overClockborders;

	[SerializeField]
	private GameObject overClockGameObject;

	[SerializeField]
	private Transform[] overClockTrsf;

	[SerializeField]
	private TextMeshProUGUI[] overClockTexts;

	[SerializeField]
	private float duration;

	[SerializeField]
	private Vector2 minAmplitude;

	[SerializeField]
	private Vector2 maxAmplitude;

	[SerializeField]
	private AnimationCurve movementCurve;

	[SerializeField]
	private AnimationCurve alphaCurve;

	private Color overClockGaugeColor;

	private Color overclockBorderColor;

	private int colorID = Shader.PropertyToID("_Color");

	private Coroutine animateBordersColorCoroutine;

	/// <summary>
	/// The gauge gets its own material copy so SetOverClockGaugeColor does not change other images
	/// that share the original. OnDestroy destroys that copy. The UI is set up before the player's
	/// overClock is initialized.
	/// </summary>
	public void Initialize(int index)
	{
		Material gaugeMaterial = new Material(overClockGauge.material);
		overClockGauge.material = gaugeMaterial;
		overClockGaugeColor = overClockGauge.color;
		overClockGameObject.SetActive(false);
		overclockBorderColor = overClockborders[0].color;
		overclockBorderColor.a = 0f;
		for (int i = 0; i < overClockborders.Length; i++)
		{
			overClockborders[i].color = overclockBorderColor;
			overClockborders[i].gameObject.SetActive(false);
		}
		UpdateOverClockGauge(0f);
		GameManager.instance.playersManager.players[index].overClock.Initialize(index);
	}

	private void OnDestroy()
	{
		Object.Destroy(overClockGauge.material);
	}

	/// <summary>
	/// Only the red channel changes; the other channels keep the color read in Initialize.
	/// </summary>
	public void UpdateOverClockGauge(float value)
	{
		overClockGaugeColor.r = value;
		overClockGauge.color = overClockGaugeColor;
	}

	public void SetOverClockGaugeColor(Color color)
	{
		overClockGauge.material.SetColor(colorID, color);
	}

	public void EnableOverClock()
	{
		StartCoroutine(EnableOverClockCoroutine());
		for (int i = 0; i < overClockborders.Length; i++)
		{
			overClockborders[i].gameObject.SetActive(true);
		}
		if (animateBordersColorCoroutine != null)
		{
			StopCoroutine(animateBordersColorCoroutine);
		}
		animateBordersColorCoroutine = StartCoroutine(AnimateBordersColorCoroutine(0.5f, false));
	}

	public void ActivateOverClock()
	{
		if (animateBordersColorCoroutine != null)
		{
			StopCoroutine(animateBordersColorCoroutine);
		}
		animateBordersColorCoroutine = StartCoroutine(AnimateBordersColorCoroutine(1f, false));
	}

	public void EndOverClock()
	{
		if (animateBordersColorCoroutine != null)
		{
			StopCoroutine(animateBordersColorCoroutine);
			animateBordersColorCoroutine = null;
		}
		UpdateOverClockGauge(0f);
		animateBordersColorCoroutine = StartCoroutine(AnimateBordersColorCoroutine(0f, true));
	}

	/// <summary>
	/// StopAllCoroutines also ends the text burst, which otherwise hides its object itself.
	/// </summary>
	public void ResetComponent()
	{
		StopAllCoroutines();
		animateBordersColorCoroutine = null;
		overClockGameObject.SetActive(false);
		UpdateOverClockGauge(0f);
		overclockBorderColor.a = 0f;
		for (int i = 0; i < overClockborders.Length; i++)
		{
			overClockborders[i].color = overclockBorderColor;
			overClockborders[i].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The burst lasts duration seconds of scaled time and is held, not skipped, while the game is
	/// paused. Each frame, each transform jumps to a random offset whose range comes from
	/// movementCurve, with min and max amplitude smoothed between.
	/// </summary>
	private IEnumerator EnableOverClockCoroutine()
	{
		for (int j = 0; j < overClockTrsf.Length; j++)
		{
			overClockTrsf[j].localPosition = new Vector3(0f, 0f, 0f);
		}
		overClockGameObject.SetActive(true);
		Color textColor = new Color(1f, 1f, 1f, 1f);
		float timer = 0f;
		while (timer < 1f)
		{
			while (GameManager.instance.gamePaused)
			{
				yield return null;
			}
			for (int i = 0; i < overClockTrsf.Length; i++)
			{
				float t = movementCurve.Evaluate(timer);
				float amplitudeX = Mathf.SmoothStep(minAmplitude.x, maxAmplitude.x, t);
				float amplitudeY = Mathf.SmoothStep(minAmplitude.y, maxAmplitude.y, t);
				overClockTrsf[i].localPosition = new Vector3(Random.Range(0f - amplitudeX, amplitudeX), Random.Range(0f - amplitudeY, amplitudeY), 0f);
			}
			textColor.a = alphaCurve.Evaluate(timer);
			for (int k = 0; k < overClockTexts.Length; k++)
			{
				overClockTexts[k].color = textColor;
			}
			timer += Time.deltaTime / duration;
			yield return null;
		}
		textColor.a = 0f;
		for (int l = 0; l < overClockTexts.Length; l++)
		{
			overClockTexts[l].color = textColor;
		}
		overClockGameObject.SetActive(false);
	}

	/// <summary>
	/// A fade starts from the first border's current alpha, so an interrupted fade carries on from
	/// where it stopped. It takes about 0.25 s; for example, 0.5 to 1 at i = 0.5 gives 0.75.
	/// </summary>
	private IEnumerator AnimateBordersColorCoroutine(float targetAlpha, bool deactivate)
	{
		float currentAlpha = overClockborders[0].color.a;
		for (float i = 0f; i < 1f; i += Time.deltaTime * 4f)
		{
			overclockBorderColor.a = Mathf.Lerp(currentAlpha, targetAlpha, i);
			for (int j = 0; j < overClockborders.Length; j++)
			{
				overClockborders[j].color = overclockBorderColor;
			}
			yield return null;
		}
		overclockBorderColor.a = targetAlpha;
		if (deactivate)
		{
			for (int k = 0; k < overClockborders.Length; k++)
			{
				overClockborders[k].color = overclockBorderColor;
				overClockborders[k].gameObject.SetActive(false);
			}
		}
		else
		{
			for (int l = 0; l < overClockborders.Length; l++)
			{
				overClockborders[l].color = overclockBorderColor;
			}
		}
		// Clearing the handle lets the next call see that no fade is running.
		animateBordersColorCoroutine = null;
	}
}
