/*
 * Shows one player's score as a counter that rolls toward the total stored in the score manager,
 * along with floating feedback labels placed on the canvas over a world position. Score gains are
 * queued in a list and drained by one coroutine, one label every 0.2 s, each taking a free object
 * from a fixed pool of 50. Combo multipliers skip the queue and take a pooled label at once.
 * Initialize must run before any update call, because it creates the pool, the camera link and the
 * string builder.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InGameUIScore : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI scoreText;

	[SerializeField]
	private RectTransform scoreRectTransform;

	[SerializeField]
	private float digitSize;

	[SerializeField]
	private float pointSize;

	[SerializeField]
	private ScoreFeedBack scoreFeedBack;

	[SerializeField]
	private RectTransform scoreFeedBackTrsf;

	[SerializeField]
	private float scoreAnimationDuration;

	[SerializeField]
	private Image gameModeSymbol;

	[SerializeField]
	private Sprite[] gameModeSymbolSprites;

	[SerializeField]
	private GameObject scoreSymbol;

	private ScoreFeedBack[] scoreFeedBackPool;

	private WaitForSeconds waitScoreFeedBack;

	private Coroutine scoreFeedBackCoroutine;

	/// <summary>
	/// Entries are taken from index 0, so labels appear oldest first.
	/// </summary>
	private List<ScoreFeedBackObject> scoreFeedBackObjectStack = new List<ScoreFeedBackObject>();

	private long previousScore;

	private long nextScore;

	/// <summary>
	/// This is the value shown right now, which may lie between previousScore and nextScore.
	/// </summary>
	private long displayedScore;

	private Coroutine scoreAnimationCoroutine;

	private StringBuilder scoreStringBuilder;

	private PlayerCamera playerCamera;

	private Transform playerTransform;

	private int playerIndex;

	private const string scoreMultiplierString = "x";

	private const string bonusString = "+";

	public void Initialize(int index)
	{
		playerIndex = index;
		playerCamera = GameManager.instance.cameraManager.playerCameras[index];
		playerTransform = GameManager.instance.playersManager.players[index].trsf;
		waitScoreFeedBack = new WaitForSeconds(0.2f);
		scoreFeedBackPool = new ScoreFeedBack[50];
		// With more than one player the score takes the player's color but keeps its own alpha.
		if (MainManager.instance.playersCount > 1)
		{
			Color color = MainManager.instance.playersColors.colors[index];
			color.a = scoreText.color.a;
			scoreText.color = color;
		}
		if (MainManager.instance.infiniteModeEnabled)
		{
			gameModeSymbol.sprite = gameModeSymbolSprites[1];
		}
		else
		{
			gameModeSymbol.sprite = gameModeSymbolSprites[0];
		}
		for (int i = 0; i < 50; i++)
		{
			GameObject feedBackGameObject = Object.Instantiate(scoreFeedBack.gameObject, scoreFeedBackTrsf);
			scoreFeedBackPool[i] = feedBackGameObject.GetComponent<ScoreFeedBack>();
			scoreFeedBackPool[i].Initialize();
			feedBackGameObject.SetActive(false);
		}
		scoreStringBuilder = new StringBuilder();
	}

	/// <summary>
	/// The roll restarts from the value shown now toward the latest stored total, so calls during
	/// an animation carry on without a jump. scoreAdded is used only for the label text.
	/// </summary>
	public void UpdateScore(long scoreAdded, bool feedBack)
	{
		if (scoreAnimationCoroutine != null)
		{
			StopCoroutine(scoreAnimationCoroutine);
		}
		previousScore = displayedScore;
		nextScore = GameManager.instance.scoreManager.scores[playerIndex];
		scoreAnimationCoroutine = StartCoroutine(ScoreAnimationCoroutine());
		if (feedBack)
		{
			ScoreFeedBackObject feedBackObject = new ScoreFeedBackObject(scoreAdded.ToString(), 1f, 0.25f);
			scoreFeedBackObjectStack.Add(feedBackObject);
			// Only one draining coroutine runs; later entries join the same queue.
			if (scoreFeedBackCoroutine == null)
			{
				scoreFeedBackCoroutine = StartCoroutine(ScoreFeedBackCoroutine());
			}
		}
	}

	public void UpdateScoreBonus(long scoreAdded, bool feedBack)
	{
		if (scoreAnimationCoroutine != null)
		{
			StopCoroutine(scoreAnimationCoroutine);
		}
		previousScore = displayedScore;
		nextScore = GameManager.instance.scoreManager.scores[playerIndex];
		scoreAnimationCoroutine = StartCoroutine(ScoreAnimationCoroutine());
		if (feedBack)
		{
			// Bonus labels get a "+" prefix and their own two ScoreFeedBackObject values (1.25 and
			// 0.5 rather than 1 and 0.25).
			ScoreFeedBackObject feedBackObject = new ScoreFeedBackObject("+" + scoreAdded, 1.25f, 0.5f);
			scoreFeedBackObjectStack.Add(feedBackObject);
			if (scoreFeedBackCoroutine == null)
			{
				scoreFeedBackCoroutine = StartCoroutine(ScoreFeedBackCoroutine());
			}
		}
	}

	/// <summary>
	/// Maps the viewport range 0..1 to canvas units centred on zero, with width taken from the
	/// reference height times the camera ratio. For example, height 1080 and ratio 1.5 give width
	/// 1620, so viewport x 0.75 maps to 0.75 × 1620 − 810 = 405.
	/// </summary>
	private Vector3 WorldToCanvasPosition(Vector3 position)
	{
		Vector2 referenceResolution = ScreenResolutionManager.referenceResolution;
		Vector3 viewportPosition = playerCamera.firstCamera.WorldToViewportPoint(position);
		referenceResolution.x = referenceResolution.y * playerCamera.GetRatio();
		return new Vector3(viewportPosition.x * referenceResolution.x - referenceResolution.x * 0.5f, viewportPosition.y * referenceResolution.y - referenceResolution.y * 0.5f, 0f);
	}

	/// <summary>
	/// If all 50 pooled labels are active, this multiplier shows no label.
	/// </summary>
	public void UpdateComboMultiplier(int value, Vector3 position)
	{
		for (int i = 0; i < scoreFeedBackPool.Length; i++)
		{
			if (!scoreFeedBackPool[i].gameObject.activeSelf)
			{
				ScoreFeedBack pooledFeedBack = scoreFeedBackPool[i];
				pooledFeedBack.trsf.anchoredPosition3D = WorldToCanvasPosition(position);
				pooledFeedBack.scoreFeedBackObject = new ScoreFeedBackObject("x" + value, 1f, 0.25f);
				pooledFeedBack.gameObject.SetActive(true);
				break;
			}
		}
	}

	/// <summary>
	/// The symbol shows only outside infinite mode and when the player has not died since the last
	/// checkpoint.
	/// </summary>
	public void SetScoreSymbol(bool deadSinceLastCheckPoint)
	{
		if (MainManager.instance.infiniteModeEnabled)
		{
			scoreSymbol.SetActive(false);
		}
		else if (deadSinceLastCheckPoint)
		{
			scoreSymbol.SetActive(false);
		}
		else
		{
			scoreSymbol.SetActive(true);
		}
	}

	/// <summary>
	/// When every pooled label is busy, the front entry stays queued and is tried again after the
	/// next 0.2 s wait.
	/// </summary>
	private IEnumerator ScoreFeedBackCoroutine()
	{
		while (scoreFeedBackObjectStack.Count > 0)
		{
			for (int i = 0; i < scoreFeedBackPool.Length; i++)
			{
				if (!scoreFeedBackPool[i].gameObject.activeSelf)
				{
					ScoreFeedBack pooledFeedBack = scoreFeedBackPool[i];
					pooledFeedBack.trsf.anchoredPosition3D = WorldToCanvasPosition(playerTransform.localPosition);
					pooledFeedBack.scoreFeedBackObject = scoreFeedBackObjectStack[0];
					scoreFeedBackObjectStack.RemoveAt(0);
					pooledFeedBack.gameObject.SetActive(true);
					break;
				}
			}
			yield return waitScoreFeedBack;
		}
		scoreFeedBackCoroutine = null;
	}

	/// <summary>
	/// This uses scaled time, so it halts while time is paused. A duration of zero or less skips
	/// the loop and sets the final value at once.
	/// </summary>
	private IEnumerator ScoreAnimationCoroutine()
	{
		float time = 0f;
		while (time < scoreAnimationDuration)
		{
			displayedScore = MathUtilities.LerpLong(previousScore, nextScore, time / scoreAnimationDuration);
			float width;
			scoreText.text = StringUtilities.FormatScore(displayedScore, scoreStringBuilder, StringUtilities.PtsSize.small, out width, digitSize, pointSize);
			// The width from the formatter resizes the rect on each frame of the roll; the final
			// format call does not change it.
			scoreRectTransform.sizeDelta = new Vector2(width, 0f);
			time += Time.deltaTime;
			yield return null;
		}
		displayedScore = nextScore;
		scoreText.text = StringUtilities.FormatScore(nextScore, scoreStringBuilder, StringUtilities.PtsSize.small);
	}
}
