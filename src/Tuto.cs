/*
 * Tutorial trigger that shows a localized hint on every player's tutorial panel when activated.
 * With an input action name set, the text is split at '_' and each player gets a string with their
 * bound key inserted between the parts. These strings are rebuilt when controllers, bindings or
 * the language change. Initialize disables the object and skips base initialization when the PC
 * flag is off. Panels are updated only while this tuto is the one they show.
 */
using System.Text;
using UnityEngine;

public class Tuto : Trigger
{
    [SerializeField]
    private bool enabledOnPC = false;
    [SerializeField]
    private bool enabledOnMobile = false;
    [SerializeField]
    private string text=default;
    [SerializeField]
    private string inputActionName = default;
    [SerializeField]
    private float duration = default;

    private string translatedText;
    private string[] splitedTranslatedText;
    private string[] strings;
    private string noKeyAssigned;

    /// <summary>
    /// Rich text tags around the key name so it shows larger and yellow.
    /// </summary>
    private static string colorStringIN = "<size=18><color=yellow>";
    private static string colorStringOUT = "</color></size>";

    public override bool Initialize()
    {
        if (!enabledOnPC)
        {
            gameObject.SetActive(false);
            return false;
        }
        translatedText = LocalizationManager.instance.GetLocalizedText(text,LocalizedTextType.Tuto);
        if (!string.IsNullOrEmpty(inputActionName))
        {
            splitedTranslatedText = translatedText.Split('_');
            noKeyAssigned = LocalizationManager.instance.GetLocalizedText("no key assigned",LocalizedTextType.Tuto);
            // One entry per player. The array stays null without an action name, and Activate then
            // shows the plain translated text.
            strings = new string[MainManager.instance.playersCount];
            // Both subscriptions are removed in OnDestroy under the same conditions.
            RewiredManager.OnChangeController += OnChangeController;
            Setup();
        }
        LocalizationManager.OnLanguageChanged += OnLanguageChanged;
        return base.Initialize();
    }

    private void OnDestroy()
    {
        LocalizationManager.OnLanguageChanged -= OnLanguageChanged;
        if (!string.IsNullOrEmpty(inputActionName))
        {
            RewiredManager.OnChangeController -= OnChangeController;
        }
    }

    /// <summary>
    /// Rebuilds only when the changed action is the one bound to inputActionName in the player's
    /// first matching element map. If the player has no such map, nothing changes.
    /// </summary>
    public void OnKeyModification(int actionID, int playerID)
    {
        Rewired.ActionElementMap action = RewiredManager.instance.rewiredPlayers[playerID].controllers.maps.GetFirstElementMapWithAction(inputActionName, true);
        if(action == null)
        {
            return;
        }
        if (action.actionId == actionID)
        {
            SetupPlayer(playerID);
            TutoUI ui = InGameUIManager.instance.playerUIs[playerID].tutoUI;
            if (ui.IsCurrentTuto(this))
            {
                ui.UpdateTuto(strings[playerID]);
            }
        }
    }

    public void OnChangeController()
    {
        for (int i = 0; i < MainManager.instance.playersCount; i++)
        {
            SetupPlayer(i);
            TutoUI ui = InGameUIManager.instance.playerUIs[i].tutoUI;
            if (ui.IsCurrentTuto(this))
            {
                ui.UpdateTuto(strings[i]);
            }
        }
    }

    public override void Activate()
    {
        base.Activate();

        for (int player = 0; player < MainManager.instance.playersCount; player++)
        {
            if(strings != null)
            {
                InGameUIManager.instance.playerUIs[player].tutoUI.StartTuto(strings[player], duration, this);
            }
            else
            {
                InGameUIManager.instance.playerUIs[player].tutoUI.StartTuto(translatedText, duration, this);
            }
        }
    }

    private void Setup()
    {
        if(RewiredManager.instance != null)
        {
            StringBuilder stringBuidler = new StringBuilder();
            // Nothing is built when no RewiredManager instance exists yet.
            for (int player = 0; player < strings.Length; player++)
            {
                SetupPlayer(player, stringBuidler);
            }
        }
    }

    /// <summary>
    /// Builds: first part, newline, highlighted key name or the no-key text, newline, second part.
    /// For example, "Press_to shoot" gives "Press", the tagged key, then "to shoot". The key name
    /// is used only when the player has both an assigned controller and a map for the action. Text
    /// without '_' yields one part, and the last line is left empty.
    /// </summary>
    private void SetupPlayer(int player, StringBuilder stringBuilder = null)
    {
        // Setup passes one builder for all players. It is cleared here and turned into a string at
        // the end, so nothing carries over between players.
        if(stringBuilder == null)
        {
            stringBuilder = new StringBuilder();
        }
        stringBuilder.Length = 0;

        Rewired.Player rewiredPlayer = RewiredManager.instance.rewiredPlayers[player];

        if(splitedTranslatedText.Length >= 1)
        {
            stringBuilder.Append(splitedTranslatedText[0]);
        }

        stringBuilder.Append("\n");

        stringBuilder.Append(colorStringIN);
        Rewired.Controller controller = RewiredManager.instance.GetControllerAssignedToPlayer(player);
        Rewired.ActionElementMap elementMap = rewiredPlayer.controllers.maps.GetFirstElementMapWithAction(inputActionName, true);
        if (elementMap != null && controller != null)
        {
            stringBuilder.Append(elementMap.elementIdentifierName);
        }
        else
        {
            stringBuilder.Append(noKeyAssigned);
        }
        stringBuilder.Append(colorStringOUT);

        stringBuilder.Append("\n");
        if (splitedTranslatedText.Length > 1)
        { 
            stringBuilder.Append(splitedTranslatedText[1]);
        }

        strings[player] = stringBuilder.ToString();
    }

    /// <summary>
    /// Reloads the texts for the new language. With an action name the per-player strings are
    /// rebuilt; otherwise the plain text goes to panels currently showing this tuto.
    /// </summary>
    private void OnLanguageChanged()
    {
        translatedText = LocalizationManager.instance.GetLocalizedText(text, LocalizedTextType.Tuto);
        if (!string.IsNullOrEmpty(inputActionName))
        {
            noKeyAssigned = LocalizationManager.instance.GetLocalizedText("no key assigned", LocalizedTextType.Tuto);
            splitedTranslatedText = translatedText.Split('_');
            for (int i = 0; i < MainManager.instance.playersCount; i++)
            {
                SetupPlayer(i);
                TutoUI ui = InGameUIManager.instance.playerUIs[i].tutoUI;
                if (ui.IsCurrentTuto(this))
                {
                    ui.UpdateTuto(strings[i]);
                }
            }
        }
        else
        {
            for (int i = 0; i < MainManager.instance.playersCount; i++)
            {
                TutoUI ui = InGameUIManager.instance.playerUIs[i].tutoUI;
                if (ui.IsCurrentTuto(this))
                {
                    ui.UpdateTuto(translatedText);
                }
            }
        }
    }
}
