/*
 * Menu step where the player picks normal or infinite mode and then a difficulty. Opening resets
 * to normal mode, and ChangeGameMode toggles between the two. SetGameMode swaps the visible panels
 * and turns MainManager's infinite mode on or off. Infinite mode shows a locked panel instead of
 * the difficulty layout until the saved progression unlocks it. Play stores the difficulty and
 * goes to level selection, or in infinite mode to ship selection with the infinite starting level
 * queued.
 */
using UnityEngine;
using TMPro;

public class DifficultySelection : MenuBase
{
    [SerializeField] private int levelSelectionMenuIndex;
    [SerializeField] private int playersCountSelectionMenuIndex;
    [SerializeField] private int shipSelectionMenuIndex;
    [SerializeField] private MainMenuManager mainMenuManager;
    [SerializeField] private TextMeshProUGUI gameModeSelectionText;
    /// <summary>
    /// Index 0 is the normal-mode label key and index 1 the infinite-mode one.
    /// </summary>
    [SerializeField] private string[] gameModeTextKeys;
    [SerializeField] private DifficultyInfo difficultyInfo;
    [SerializeField] private GameObject difficultyLayout;
    [SerializeField] private GameObject infiniteModeLocked;
    [SerializeField] private GameObject infiniteModeInfos;
    [SerializeField] private bool infiniteTestMode;
    private bool infiniteGameMode;

    public override void Open(bool animate)
    {
        // Reset before SetGameMode, so every opening starts in normal mode and disables
        // MainManager's infinite mode.
        infiniteGameMode = false;
        SetGameMode();
        base.Open(animate);
    }

    protected override void OnOpen()
    {
        difficultyInfo.Enable();
        base.OnOpen();
    }

    public override void Close(bool animate)
    {
        difficultyInfo.Disable();
        infiniteModeInfos.SetActive(false);
        base.Close(animate);
    }

    public void Play(int difficulty)
    {
        MainManager.instance.difficulty = (Difficulty)difficulty;
        mainMenuManager.PlayLevelSelectionMusic();

        // Branches on MainManager's flag, which SetGameMode set, not on the local
        // infiniteGameMode.
        if (!MainManager.instance.infiniteModeEnabled)
        {
            mainMenuManager.GoToMenuWithAnimation(levelSelectionMenuIndex);
        }
        else
        {
            mainMenuManager.GoToMenuWithAnimation(shipSelectionMenuIndex);
            MainManager.instance.SetLevelToLoad(MainManager.instance.startingLevelInInfiniteMode);
        }
    }

    public void ChangeGameMode()
    {
        infiniteGameMode = !infiniteGameMode;
        SetGameMode();
    }

    private void SetGameMode()
    {
        if (infiniteGameMode)
        {
            gameModeSelectionText.text = LocalizationManager.instance.GetLocalizedText(gameModeTextKeys[1], LocalizedTextType.UI);
            if (SaveManager.instance.progression.infiniteModeUnlocked)
            {
                infiniteModeInfos.SetActive(true);
                infiniteModeLocked.SetActive(false);
                difficultyLayout.SetActive(true);
                MainManager.instance.EnableInfiniteMode();
            }
            else
            {
                // In the locked case, MainManager's infinite mode is left as it was and only the
                // lock panel is shown.
                infiniteModeInfos.SetActive(false);
                infiniteModeLocked.SetActive(true);
                difficultyLayout.SetActive(false);
            }
        }
        else
        {
            infiniteModeInfos.SetActive(false);
            infiniteModeLocked.SetActive(false);
            difficultyLayout.SetActive(true);
            gameModeSelectionText.text = LocalizationManager.instance.GetLocalizedText(gameModeTextKeys[0], LocalizedTextType.UI);
            MainManager.instance.DisableInfiniteMode();
        }
    }

    public void Back()
    {
        mainMenuManager.GoToMenuWithAnimation(playersCountSelectionMenuIndex);
    }
}
