/*
 * Formats long scores into text with '.' between groups of three digits and an optional pts suffix
 * wrapped in rich-text size tags, and turns stored player names back into display names. The
 * formatters clear and reuse the StringBuilder the caller passes, so its earlier contents are
 * lost. Names are built as prefix, '_' and name, and read back by cutting at the first '_' and the
 * last '#'.
 */
using System.Text;
using UnityEngine;

public class StringUtilities
{
    ///A really rich "ToString" function to get a long number, with "." as thousands separator
    //123456789		->	123.456.789
    //32508730		->	32.508.730
    //0				->	0
    private static string pts = " pts";
    private static string ptsSmall = " <size=8>pts</size>";
    private static string ptsMedium = " <size=12>pts</size>";
    private static string ptsBig = " <size=18>pts</size>";

	/// <summary>
	/// none still appends the plain " pts" suffix; only small, medium and big wrap it in size tags.
	/// </summary>
	public enum PtsSize
	{
		none,
		small,
		medium,
		big
	}

    public static string FormatScore(long value, StringBuilder stringBuilder, PtsSize ptsSize)
    {
        stringBuilder.Length = 0;
        string longString = value.ToString();
        int lenght = longString.Length;
        int numberLenghtThousand = 0;
        // The first group takes length % 3 digits, or 3 when that is 0, and later groups take 3:
        // 1234567 gives 1.234.567. The i < lenght - 1 test keeps a separator off the end.
        int cuttingNumberThousand = lenght % 3;
        if (cuttingNumberThousand == 0)
            cuttingNumberThousand = 3;
        for (int i = 0; i < lenght; ++i)
        {
            stringBuilder.Append(longString[i]);
            ++numberLenghtThousand;
            if (numberLenghtThousand == cuttingNumberThousand && i < lenght - 1)
            {
                stringBuilder.Append('.');
                numberLenghtThousand = 0;
                cuttingNumberThousand = 3;
            }
        }

		if (ptsSize == PtsSize.none)
		{
			stringBuilder.Append(pts);
		}
		else if (ptsSize == PtsSize.small)
		{
			stringBuilder.Append(ptsSmall);
		}
		else if (ptsSize == PtsSize.medium)
		{			
			stringBuilder.Append(ptsMedium);
		}
		else if (ptsSize == PtsSize.big)
		{
			stringBuilder.Append(ptsBig);
		}

        return stringBuilder.ToString();
    }

	public static string FormatScore(long value, StringBuilder stringBuilder, PtsSize ptsSize, out float rectSize, float digitSize, float pointSize)
	{
		stringBuilder.Length = 0;
		string longString = value.ToString();
		int lenght = longString.Length;
		int numberLenghtThousand = 0;
		int cuttingNumberThousand = lenght % 3;
		// rectSize estimates width as one digitSize per digit plus one pointSize per separator,
		// without the suffix: 1234567 with 10 and 4 gives 70 + 8 = 78.
		rectSize = lenght*digitSize;
		if (cuttingNumberThousand == 0)
			cuttingNumberThousand = 3;
		for (int i = 0; i < lenght; ++i)
		{
			stringBuilder.Append(longString[i]);
			++numberLenghtThousand;
			if (numberLenghtThousand == cuttingNumberThousand && i < lenght - 1)
			{
				stringBuilder.Append('.');
				numberLenghtThousand = 0;
				cuttingNumberThousand = 3;
				rectSize = rectSize + pointSize;
			}
		}

		if (ptsSize == PtsSize.none)
		{
			stringBuilder.Append(pts);
		}
		else if (ptsSize == PtsSize.small)
		{
			stringBuilder.Append(ptsSmall);
		}
		else if (ptsSize == PtsSize.medium)
		{			
			stringBuilder.Append(ptsMedium);
		}
		else if (ptsSize == PtsSize.big)
		{
			stringBuilder.Append(ptsBig);
		}

		return stringBuilder.ToString();
	}

	public static string FormatScoreOld(long value, StringBuilder stringBuilder, string stringToAdd)
	{
		stringBuilder.Length = 0;
		string longString = value.ToString();
		int lenght = longString.Length;
		// Builds from the right by inserting three-digit groups at the front, then inserts the
		// leftover head last: 12345 inserts "345", ".", then "12".
		for (int i = lenght - 3; i >= 0; i -= 3)
		{
			stringBuilder.Insert(0, longString.Substring(i, 3));
			if (i > 0)
				stringBuilder.Insert(0, ".");
			lenght = i;
		}
		if (lenght > 0)
			stringBuilder.Insert(0, longString.Substring(0, lenght));
		if (stringToAdd != null)
			stringBuilder.Append(stringToAdd);
		return stringBuilder.ToString();
	}

	public static string FormatScore(long value, StringBuilder stringBuilder, string stringToAdd)
	{
		stringBuilder.Length = 0;
		string longString = value.ToString();
		int lenght = longString.Length;
		int numberLenghtThousand = 0;
		int cuttingNumberThousand = lenght % 3;
		if (cuttingNumberThousand == 0)
			cuttingNumberThousand = 3;
		for (int i = 0; i < lenght; ++i)
		{
			stringBuilder.Append(longString[i]);
			++numberLenghtThousand;
			if (numberLenghtThousand == cuttingNumberThousand && i < lenght - 1)
			{
				stringBuilder.Append('.');
				numberLenghtThousand = 0;
				cuttingNumberThousand = 3;
			}
		}

		// This overload appends any non-empty suffix exactly as given, with no pts text of its
		// own.
		if (!string.IsNullOrEmpty(stringToAdd))
		{
			stringBuilder.Append(stringToAdd);
		}

		return stringBuilder.ToString();
	}

	public static string AddPrefix(string name, string prefix)
	{		
		return prefix + prefixSeparator + name;
	}

	public static string GetPlayerNameForLeaderboard(string nameWithPrefix)
	{
		// Cuts at the first '_', so later underscores stay in the name, then drops the '#' part:
		// "ab_Player#12" gives "Player".
		int index = nameWithPrefix.IndexOf(prefixSeparator);
		
		string name;
		
		if (index >= 0)
		{
			name = nameWithPrefix.Substring(index + 1);
		}
		else
		{
			name = nameWithPrefix;
		}
		
		name = RemoveIDFromPlayerName(name);
		
		return name;
	}

	public static string RemoveIDFromPlayerName(string playerName)
	{
		// LastIndexOf means only the text from the final '#' on is dropped; names without '#' come
		// back unchanged.
		int index = playerName.LastIndexOf(idSeparator);
		
		if (index >= 0)
		{
			return playerName.Substring(0, index);
		}
		else
		{
			return playerName;
		}
	}

	public static string ConvertDateToString(System.DateTime date, bool format)
	{
		if (format == false)
		{
			// The parts are joined with no padding or separators, so 5 March gives "53" before the
			// year; the formatted branch uses the general pattern of the current culture.
			string stringDate = date.Day.ToString() + date.Month.ToString() + date.Year.ToString() + date.Hour.ToString() + date.Minute.ToString() + date.Second.ToString() + date.Millisecond.ToString();
			
			return stringDate;
		}
		else
		{
			return date.ToString("G");
		}
	}
	
	//====================

	private static char prefixSeparator = '_';
	/// <summary>
	/// Separators shared by AddPrefix and the two name-reading methods; they must match between
	/// writing a name and reading it back.
	/// </summary>
	private static char idSeparator = '#';
}
