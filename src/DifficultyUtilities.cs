/*
 * Builds localized difficulty labels and converts between a difficulty-plus-loop tier and a single
 * level number used in infinite mode. Tier names come from difficultyNames by index and pass
 * through LocalizationManager. Past the last named tier, GetDifficultyNameFromLoops appends plus
 * markers. GetInfiniteLevelReached folds difficulty, loop count and current level index into one
 * number capped at 99, and GetLoopsAndLevelIndexFromInfiniteLevelReached splits such a number back
 * into a loop count and an index. Every method reads the MainManager and LocalizationManager
 * singletons, so both must exist before any call.
 */
using UnityEngine;

public static class DifficultyUtilities
{
	private const string infiniteName = "Infinite";
	private const string difficultyNameIn = " (";
	private const string difficultyNameOut = ")";

	/// <summary>
	/// Indexed by difficulty value, so only 0 to 4 are valid where a difficulty indexes this array
	/// directly.
	/// </summary>
	private static string[] difficultyNames = new string[] { "Easy", "Normal", "Hard", "Expert", "BlackHole"};
	/// <summary>
	/// Suffixes for tiers past 4: entry n-1 covers n extra tiers for n from 1 to 5, and the last
	/// entry covers 6 or more.
	/// </summary>
	private static string[] difficultyPlus = new string[] { " +", " ++", " +++", " ++++", " +++++", " WTF?" };

	/// <summary>
	/// Any negative value picks the infinite label instead of indexing difficultyNames; the chosen
	/// key is then localized.
	/// </summary>
	public static string GetDifficultyName(int _difficulty)
	{
		string difficultyName;
		if (_difficulty < 0)
		{
			difficultyName = infiniteName;
		}
		else
		{
			difficultyName = difficultyNames[_difficulty];
		}
		return LocalizationManager.instance.GetLocalizedText(difficultyName, LocalizedTextType.Generic);
	}

	/// <summary>
	/// loops is a combined tier (difficulty plus completed loops): up to 4 it names a difficulty
	/// directly, above that it shows the last name with a suffix, e.g. 7 gives plusCount 3 and the
	/// localized fifth name followed by " +++".
	/// </summary>
	private static string GetDifficultyNameFromLoops(int loops)
	{
		string loopName;
		if (loops > 4)
		{
			loopName = LocalizationManager.instance.GetLocalizedText(difficultyNames[4], LocalizedTextType.Generic);
			// Always at least 1 here, because this branch needs loops above 4.
			int plusCount = loops - 4;

			if (plusCount == 1)
			{
				loopName += difficultyPlus[0];
			}
			else if (plusCount == 2)
			{
				loopName += difficultyPlus[1];
			}
			else if (plusCount == 3)
			{
				loopName += difficultyPlus[2];
			}
			else if (plusCount == 4)
			{
				loopName += difficultyPlus[3];
			}
			else if (plusCount == 5)
			{
				loopName += difficultyPlus[4];
			}
			else
			{
				loopName += difficultyPlus[5];
			}

		}
		else
		{
			loopName = LocalizationManager.instance.GetLocalizedText(difficultyNames[loops], LocalizedTextType.Generic);
		}
		return loopName;
	}

	public static string GetCurrentDifficultyName()
	{
		bool infiniteMode = MainManager.instance.infiniteModeEnabled;
		int loops = MainManager.instance.infiniteLoopCount;
		int diff = (int)MainManager.instance.difficulty;

		if (infiniteMode)
		{
			// Each completed loop raises the tier by one, e.g. difficulty 3 with 2 loops gives
			// tier 5, shown as the last name with " +".
			string loopName = GetDifficultyNameFromLoops(diff + loops);

			// Result has the form: localized infinite label, then " (", the tier name and ")".
			return LocalizationManager.instance.GetLocalizedText(infiniteName, LocalizedTextType.Generic) + difficultyNameIn + loopName + difficultyNameOut;
		}

		// Outside infinite mode the loop count is ignored.
		return LocalizationManager.instance.GetLocalizedText(difficultyNames[diff], LocalizedTextType.Generic);
	}

	public static int GetInfiniteLevelReached()
	{
		int completeDifficultyLoops = (int)MainManager.instance.difficulty + MainManager.instance.infiniteLoopCount;
		int levelsPerLoop = LevelsData.levelsCount - 1;
		// Each difficulty step and each loop counts as one full pass of levelsPerLoop levels, e.g.
		// with levelsCount 11, difficulty 1, 2 loops and current index 4: 4 + 3 * 10 = 34.
		int infiniteLevelReached = MainManager.GetCurrentLevelIndex() + completeDifficultyLoops * levelsPerLoop;

		if (infiniteLevelReached > 99)
		{
			infiniteLevelReached = 99;
		}

		return infiniteLevelReached;
	}

	/// <summary>
	/// Subtracting 1 before the integer division keeps exact multiples in the previous loop, so
	/// levelIndex runs from 1 to levelsPerLoop instead of hitting 0; with 10 per loop, 20 gives
	/// loops 1 and index 10, while 21 gives loops 2 and index 1.
	/// </summary>
	public static void GetLoopsAndLevelIndexFromInfiniteLevelReached(int infiniteLevelReached, out int loops, out int levelIndex)
	{
		int levelsPerLoop = LevelsData.levelsCount - 1;

		loops = (infiniteLevelReached - 1) / levelsPerLoop;

		levelIndex = infiniteLevelReached - (loops * levelsPerLoop);
	}

	/// <summary>
	/// Formats the split result as the index followed by the tier name in parentheses, e.g. 34 with
	/// 10 levels per loop gives "4 (" plus the localized difficultyNames[3] plus ")".
	/// </summary>
	public static string GetDifficultyAndLevelIndexFromInfiniteLevelReached(int infiniteLevelReached)
	{
		GetLoopsAndLevelIndexFromInfiniteLevelReached(infiniteLevelReached, out int loops, out int levelIndex);

		string levelIndexText = levelIndex.ToString();

		return levelIndexText + difficultyNameIn + GetDifficultyNameFromLoops(loops) + difficultyNameOut;
	}
}
