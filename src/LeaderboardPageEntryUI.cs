/*
 * Fills one leaderboard row with the rank, formatted name and score, and an extra column that
 * depends on the game mode. The top three ranks get their own sprites and colors, and the local
 * player's entry is highlighted. Rows are cleared with SetDefault when enabled and whenever the
 * menu has no entry for them. The background color set in the Inspector is captured in Awake as
 * the neutral color, so later resets can restore it.
 */
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardPageEntryUI : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI rankText;

    [SerializeField]
    private TextMeshProUGUI nameText;

    [SerializeField]
    private TextMeshProUGUI scoreText;

    [SerializeField]
    private TextMeshProUGUI additionalText;

    [SerializeField]
    private Image backgroundImage;

    [SerializeField]
    private Sprite neutralSprite;

    [SerializeField]
    private Sprite firstSprite;

    [SerializeField]
    private Sprite secondSprite;

    [SerializeField]
    private Sprite thirdSprite;

    [SerializeField]
    private Color winnersColor;

    [SerializeField]
    private Color positionColor;

    [SerializeField]
    private Color winnersPositionColor;

    [SerializeField]
    private GameObject playerHighlight;

    private Color neutralColor;

    private void Awake()
    {
        neutralColor = backgroundImage.color;
    }

    private void OnEnable()
    {
        SetDefault();
    }

    public void Setup(LeaderboardPageEntry leaderboardPageEntry, StringBuilder stringBuilder, LeaderboardGameMode leaderboardGameMode)
    {
        if (leaderboardPageEntry.playerName == PlayerAccount.GetPlayerNameWithPrefix())
        {
            playerHighlight.SetActive(true);
        }
        else
        {
            playerHighlight.SetActive(false);
        }

        // Entry positions are zero-based, so 1 is added for the displayed rank; e.g. position 0
        // shows as rank 1 with the first-place sprite.
        long position = leaderboardPageEntry.position + 1;
        
        SetupImagesAndColors(position);
        rankText.text = position.ToString();
        nameText.text = StringUtilities.GetPlayerNameForLeaderboard(leaderboardPageEntry.playerName);
        scoreText.text = StringUtilities.FormatScore(leaderboardPageEntry.score, stringBuilder, StringUtilities.PtsSize.none);

        // Infinite mode shows text derived from the level reached; story mode shows the name of
        // the difficulty the score was set on.
        if (leaderboardGameMode == LeaderboardGameMode.Infinite)
        {
            additionalText.text = DifficultyUtilities.GetDifficultyAndLevelIndexFromInfiniteLevelReached(leaderboardPageEntry.levelReached);
        }
        else
        {
            additionalText.text = DifficultyUtilities.GetDifficultyName(leaderboardPageEntry.difficulty);
        }
    }

    /// <summary>
    /// Ranks 1–3 share winnersColor and winnersPositionColor and differ only in sprite; any other
    /// rank gets the neutral sprite, the captured neutral color and positionColor.
    /// </summary>
    private void SetupImagesAndColors(long position)
    {
        if (position == 1)
        {
            backgroundImage.sprite = firstSprite;
            backgroundImage.color = winnersColor;
            rankText.color = winnersPositionColor;
        }
        else if (position == 2)
        {
            backgroundImage.sprite = secondSprite;
            backgroundImage.color = winnersColor;
            rankText.color = winnersPositionColor;
        }
        else if (position == 3)
        {
            backgroundImage.sprite = thirdSprite;
            backgroundImage.color = winnersColor;
            rankText.color = winnersPositionColor;
        }
        else
        {
            backgroundImage.sprite = neutralSprite;
            rankText.color = positionColor;
            backgroundImage.color = neutralColor;
        }
    }

    /// <summary>
    /// Clears every text by assigning null and restores the neutral background; rankText keeps
    /// whatever color the last Setup gave it.
    /// </summary>
    public void SetDefault()
    {
        rankText.text = null;
        nameText.text = null;
        scoreText.text = null;
        additionalText.text = null;
        backgroundImage.sprite = neutralSprite;
        backgroundImage.color = neutralColor;
        playerHighlight.SetActive(false);
    }
}
