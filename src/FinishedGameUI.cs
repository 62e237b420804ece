/*
 * Plays the end-of-game screen as a fixed sequence: the caption for the next loop is built first,
 * then a thank-you line fades in, then the menu unfolds, and only after both does the game enter
 * menu mode. Both animations advance on unscaled time, so they still run while game time is
 * frozen.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FinishedGameUI : MenuBase
{
	[SerializeField]
	private TextMeshProUGUI newLoopText;

	[SerializeField]
	private Transform menuTransform;

	[SerializeField]
	private CanvasGroup menuCanvasGroup;

	[SerializeField]
	private TextMeshProUGUI thankYouText;

	/// <summary>
	/// The object hides itself and its parts before the base Initialize runs, so nothing shows
	/// until OpenCoroutine reveals it step by step.
	/// </summary>
	private void Awake()
	{
		menuTransform.gameObject.SetActive(false);
		thankYouText.gameObject.SetActive(false);
		gameObject.SetActive(false);
		Initialize();
	}

	public void Quit()
	{
		MainManager.instance.LoadMainMenuScene();
	}

	public void NewLoop()
	{
		MainManager.instance.LoadNextLevel();
	}

	/// <summary>
	/// Gives a caption such as the localized word for a new loop, then " &gt;&gt; ", then the
	/// current difficulty name.
	/// </summary>
	private void SetupNewLoopText()
	{
		string text = LocalizationManager.instance.GetLocalizedText("new loop", LocalizedTextType.UI);
		text += " >> ";
		text += DifficultyUtilities.GetCurrentDifficultyName();
		newLoopText.text = text;
	}

	protected override IEnumerator OpenCoroutine(bool animate)
	{
		isOpening = true;
		SetupNewLoopText();
		// Each yield waits for that animation to finish, so the menu never appears before the
		// thank-you fade ends.
		yield return StartCoroutine(ShowThankYouCoroutine());
		yield return StartCoroutine(ShowMenuCoroutine());
		MainManager.instance.EnterMenu(enter: true);
		OnOpen();
	}

	private IEnumerator ShowThankYouCoroutine()
	{
		Color newColor = thankYouText.color;
		newColor.a = 0f;
		thankYouText.color = newColor;
		thankYouText.gameObject.SetActive(true);
		for (float i = 0f; i <= 1f; i += Time.unscaledDeltaTime)
		{
			// The smoothstep curve is scaled so alpha tops out at 0.6; for example, i = 0.5 gives
			// 0.5 × 0.6 = 0.3. The fade lasts about one second.
			newColor.a = i * i * (3f - 2f * i) * 0.6f;
			thankYouText.color = newColor;
			yield return null;
		}
		newColor.a = 0.6f;
		thankYouText.color = newColor;
	}

	private IEnumerator ShowMenuCoroutine()
	{
		Vector3 startScale = new Vector3(0f, 1f, 1f);
		Vector3 endScale = new Vector3(1f, 1f, 1f);
		menuTransform.localScale = startScale;
		menuCanvasGroup.alpha = 0f;
		menuTransform.gameObject.SetActive(true);
		// The factor of 8 makes this unfold take about 1/8 of a second. Scale x grows from 0 to 1
		// with the same smoothstep as alpha.
		for (float i = 0f; i <= 1f; i += Time.unscaledDeltaTime * 8f)
		{
			menuCanvasGroup.alpha = i * i * (3f - 2f * i);
			menuTransform.localScale = Vector3.Lerp(startScale, endScale, i * i * (3f - 2f * i));
			yield return null;
		}
		menuTransform.localScale = endScale;
		menuCanvasGroup.alpha = 1f;
	}
}
