/*
 * Runs the mission level picker. It opens on the last level unlocked for the current difficulty
 * and lets the player step through levels, showing each level's name, images and locally saved
 * best stats. A level can be launched only when its saved progression value reaches the current
 * difficulty; it is then set as the level to load and the door opens. Otherwise the launch button
 * is disabled and the door closes. Stepping is blocked while the door animates, and a slider picks
 * the starting checkpoint.
 */
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LevelSelection : MenuBase
{
    [SerializeField]
    private Sprite[] levelSprites;

    [SerializeField]
    private Sprite[] levelNumberSprites;

    [SerializeField]
    private Image levelImage;

    [SerializeField]
    private Image levelNumberImage;

    [SerializeField]
    private TextMeshProUGUI levelText;

    [SerializeField]
    private LevelSelectionDoor levelSelectionDoor;

    [SerializeField]
    private TextMeshProUGUI infosText;

    [SerializeField]
    private TextMeshProUGUI scoreText;

    [SerializeField]
    private TextMeshProUGUI killsText;

    [SerializeField]
    private TextMeshProUGUI deathsText;

    [SerializeField]
    private TextMeshProUGUI scoreDifficultyText;

    [SerializeField]
    private Button launchMissionButton;

    [SerializeField]
    private Slider goToCheckPointSlider;

    [SerializeField]
    private TextMeshProUGUI goToCheckPointText;

    /// <summary>
    /// Placeholder for any stat that has no usable saved value.
    /// </summary>
    private string emptyString = "-----";

    private int currentLevel;

    private StringBuilder stringBuilder;

    public override void Initialize()
    {
        base.Initialize();
        levelSelectionDoor.Initialize();
        stringBuilder = new StringBuilder();
    }

    public override void Open(bool animate)
    {
        base.Open(animate);
        currentLevel = MainManager.instance.GetLastUnlockedLevel((int)MainManager.instance.difficulty);
        levelSelectionDoor.Enable();
        SetInfos();
        SetLevel();
    }

    /// <summary>
    /// Clamps rather than wrapping: with 5 levels, currentLevel 4 plus 1 stays 4 and 0 minus 1
    /// stays 0.
    /// </summary>
    public void IncrementLevel(int value)
    {
        if (levelSelectionDoor.inAnimation)
        {
            return;
        }

        currentLevel += value;

        if (currentLevel < 0)
        {
            currentLevel = 0;
        }
        else if (currentLevel >= LevelsData.levelsCount)
        {
            currentLevel = LevelsData.levelsCount - 1;
        }

        SetLevel();
    }

    /// <summary>
    /// The slider value is shown as text and cast to int when stored, so 2.7 would be stored as 2.
    /// </summary>
    public void SetCheckPoint()
    {
        goToCheckPointText.text = goToCheckPointSlider.value.ToString();
        MainManager.instance.startingCheckPoint = (int)goToCheckPointSlider.value;
    }

    /// <summary>
    /// Player counts 1–4 append " / " and a localized label; any other count leaves playerCount
    /// null, which concatenation treats as empty, so only the difficulty name is shown.
    /// </summary>
    private void SetInfos()
    {
        string playerCount = null;
        switch (MainManager.instance.playersCount)
        {
            case 1:
                playerCount = " / " + LocalizationManager.instance.GetLocalizedText("1 player", LocalizedTextType.UI);
                break;
            case 2:
                playerCount = " / " + LocalizationManager.instance.GetLocalizedText("2 players", LocalizedTextType.UI);
                break;
            case 3:
                playerCount = " / " + LocalizationManager.instance.GetLocalizedText("3 players", LocalizedTextType.UI);
                break;
            case 4:
                playerCount = " / " + LocalizationManager.instance.GetLocalizedText("4 players", LocalizedTextType.UI);
                break;
        }

        infosText.text = DifficultyUtilities.GetCurrentDifficultyName() + playerCount;
    }

    private void SetLevel()
    {
        levelText.text = MainManager.instance.levelsData.levelsNames[currentLevel];
        levelImage.sprite = levelSprites[currentLevel];
        levelNumberImage.sprite = levelNumberSprites[currentLevel];

        SetScore();

        int difficulty = (int)MainManager.instance.difficulty;

        // The level's saved progression entry must be at least the current difficulty as an int;
        // e.g. a stored 2 allows difficulties 0–2 but not 3.
        if (SaveManager.instance.progression.levels[currentLevel] >= difficulty)
        {
            MainManager.instance.SetLevelToLoad(currentLevel);
            launchMissionButton.interactable = true;

            // Focus moves to firstObjectSelected only when the mouse was not the last input used.
            if (!UIInput.mouseWasActive)
            {
                EventSystem.current.SetSelectedGameObject(firstObjectSelected);
            }

            levelSelectionDoor.Open();
        }
        else
        {
            launchMissionButton.interactable = false;
            levelSelectionDoor.Close();
        }
    }

    /// <summary>
    /// With no saved data, or a score of 0 or less, every stat shows the placeholder. Otherwise
    /// each field is checked on its own: difficultyOrLoopCount from 0 to 4 shows a difficulty name,
    /// and negative kills or deaths show the placeholder.
    /// </summary>
    private void SetScore()
    {
        ScoreData scoreData = SaveAndLoadScore.instance.GetLocalSavedScore(currentLevel);

        if (scoreData != null && scoreData.score > 0)
        {
            if (scoreData.score >= 0)
            {
                scoreText.text = StringUtilities.FormatScore(scoreData.score, stringBuilder, StringUtilities.PtsSize.small);
            }
            else
            {
                scoreText.text = emptyString;
            }

            if (scoreData.difficultyOrLoopCount >= 0 && scoreData.difficultyOrLoopCount <= 4)
            {
                scoreDifficultyText.text = DifficultyUtilities.GetDifficultyName(scoreData.difficultyOrLoopCount);
            }
            else
            {
                scoreDifficultyText.text = emptyString;
            }

            if (scoreData.kills >= 0)
            {
                killsText.text = scoreData.kills.ToString();
            }
            else
            {
                killsText.text = emptyString;
            }

            if (scoreData.deaths >= 0)
            {
                deathsText.text = scoreData.deaths.ToString();
            }
            else
            {
                deathsText.text = emptyString;
            }
        }
        else
        {
            scoreText.text = emptyString;
            scoreDifficultyText.text = emptyString;
            killsText.text = emptyString;
            deathsText.text = emptyString;
        }
    }
}
