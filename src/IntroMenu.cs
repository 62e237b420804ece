/*
 * First-launch flow across sub-menus. The language, controller and difficulty choices each apply
 * their value and move on to sub-menu 1, 2 and 3 in turn. Confirming the ready prompt closes
 * sub-menu 3, clears the first-launch flag, saves, and exits through the logo. Declining it
 * returns to sub-menu 1.
 */
using UnityEngine;

public class IntroMenu : MenuControllerBase
{
    [SerializeField] private UILogo uiLogo;
    [SerializeField] private AudioClip menuMusic;

    public override void Open(bool animate)
    {
        base.Open(animate);
        MainManager.instance.soundManager.ChangeMusic(menuMusic, null, 2f, 2f);
    }

    public void SetLanguage(int language)
    {
        SaveManager.instance.preferences.language = language;
        SaveManager.instance.Save();
        LocalizationManager.instance.LoadLocalizedText(language);
        GoToMenu(1, true);
    }

    public void SetController(int controller)
    {
        RewiredManager.instance.SetPlayerControllerFirstTime(controller);
        GoToMenu(2, true);
    }

    public void SetDifficulty(int difficulty)
    {
        MainManager.instance.difficulty = (Difficulty)difficulty;
        GoToMenu(3, true);
    }

    public void Ready(bool ready)
    {
        if (ready)
        {
            menus[3].Close(true);
            SaveManager.instance.preferences.firstGameLaunch = false;
            SaveManager.instance.Save();
            uiLogo.ExitLogoMenu();
        }
        else
        {
            GoToMenu(1, true);
        }
    }
}
