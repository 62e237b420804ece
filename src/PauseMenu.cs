/*
 * Animates the pause panel: opening fades it in and then unfolds its width, and closing folds the
 * width and then fades it out. Each step takes about 1/8 of a second of unscaled time, so it runs
 * while the game is paused.
 */
using System.Collections;
using UnityEngine;

public class PauseMenu : MenuBase
{
	[SerializeField]
	private CanvasGroup canvasGroup;

	[SerializeField]
	private RectTransform pauseMenuTrsf;

	/// <summary>
	/// The panel starts collapsed to zero width and fully transparent, which is the state
	/// ShowCoroutine begins from.
	/// </summary>
	public override void Initialize()
	{
		base.Initialize();
		pauseMenuTrsf.localScale = new Vector3(0f, 1f, 1f);
		canvasGroup.alpha = 0f;
	}

	protected override IEnumerator OpenCoroutine(bool animate)
	{
		isOpening = true;
		if (animate)
		{
			yield return StartCoroutine(ShowCoroutine());
		}
		else
		{
			// Without animation the menu opens at once, shown in full.
			pauseMenuTrsf.localScale = Vector3.one;
			canvasGroup.alpha = 1f;
		}
		OnOpen();
		yield return null;
	}

	protected override IEnumerator CloseCoroutine(bool animate)
	{
		isClosing = true;
		if (animate)
		{
			yield return StartCoroutine(HideCoroutine());
		}
		// Without animation, the scale and alpha are left as they are before OnClose runs.
		OnClose(true);
		yield return null;
	}

	private IEnumerator ShowCoroutine()
	{
		Vector3 startScale = new Vector3(0f, 1f, 1f);
		Vector3 endScale = new Vector3(1f, 1f, 1f);
		pauseMenuTrsf.localScale = startScale;
		canvasGroup.alpha = 0f;
		// The fade finishes before the width starts to grow, so the two steps run one after the
		// other, not together.
		for (float i = 0f; i < 1f; i += Time.unscaledDeltaTime * 8f)
		{
			canvasGroup.alpha = i * i * (3f - 2f * i);
			yield return null;
		}
		canvasGroup.alpha = 1f;
		for (float i = 0f; i < 1f; i += Time.unscaledDeltaTime * 8f)
		{
			pauseMenuTrsf.localScale = Vector3.Lerp(startScale, endScale, i * i * (3f - 2f * i));
			yield return null;
		}
		pauseMenuTrsf.localScale = endScale;
	}

	private IEnumerator HideCoroutine()
	{
		Vector3 startScale = new Vector3(1f, 1f, 1f);
		Vector3 endScale = new Vector3(0f, 1f, 1f);
		pauseMenuTrsf.localScale = startScale;
		for (float i = 0f; i < 1f; i += Time.unscaledDeltaTime * 8f)
		{
			pauseMenuTrsf.localScale = Vector3.Lerp(startScale, endScale, i * i * (3f - 2f * i));
			yield return null;
		}
		pauseMenuTrsf.localScale = endScale;
		// The counter runs from 1 down to 0, so the smoothstep gives alpha falling from 1 to 0; at
		// i = 0.5 it is 0.5.
		for (float i = 1f; i > 0f; i -= Time.unscaledDeltaTime * 8f)
		{
			canvasGroup.alpha = i * i * (3f - 2f * i);
			yield return null;
		}
		canvasGroup.alpha = 0f;
	}
}
