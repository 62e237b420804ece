/*
 * Builds a one-line label from up to three enabled parts (level name, difficulty and player
 * count), joined by " / ". The label is rebuilt on each enable.
 */
using TMPro;
using UnityEngine;

public class InGameTitle : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI infos;

	[SerializeField]
	private bool displayLevelName;

	[SerializeField]
	private bool displayDifficulty;

	[SerializeField]
	private bool displayPlayersCount;

	private static string[] playersCountStrings = new string[4] { "1 player", "2 players", "3 players", "4 players" };

	private void OnEnable()
	{
		string text = "";
		string separator = " / ";
		// The separator is added only before a part that follows another, so no label starts with
		// " / ".
		bool hasPreviousPart = false;
		if (displayLevelName)
		{
			int currentLevelIndex = MainManager.GetCurrentLevelIndex();
			text += MainManager.instance.levelsData.levelsNames[currentLevelIndex];
			hasPreviousPart = true;
		}
		if (displayDifficulty)
		{
			if (hasPreviousPart)
			{
				text += separator;
			}
			text += DifficultyUtilities.GetCurrentDifficultyName();
			hasPreviousPart = true;
		}
		if (displayPlayersCount)
		{
			if (hasPreviousPart)
			{
				text += separator;
			}
			// The count indexes the localization keys from zero, so only player counts from 1 to 4
			// have a key.
			text += LocalizationManager.instance.GetLocalizedText(playersCountStrings[MainManager.instance.playersCount - 1], LocalizedTextType.UI);
		}
		infos.text = text;
	}
}
