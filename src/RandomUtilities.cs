/*
 * Random helpers built on UnityEngine.Random: a coin flip, an in-place list shuffle, and picks
 * from an integer range with one value left out.
 */
using System.Collections.Generic;
using UnityEngine;

public static class RandomUtilities
{    
    public static bool RandomBool()
    {
        return Random.value > 0.5f;
    }

    public static void ShuffleList<T>(this List<T> list)
    {
        // Check if it's an empty list or has less than 2 elements
        int listSize = list.Count;
        while (listSize > 1)
        {
            listSize--;
            // The int Range excludes its upper bound, so the +1 lets the last unshuffled slot also
            // swap with itself while the walk moves from the end toward index 0.
            int randomIndex = UnityEngine.Random.Range(0, listSize + 1);
            T temporaryValue = list[randomIndex];
            list[randomIndex] = list[listSize];
            list[listSize] = temporaryValue;
        }
    }    

	public static int RandomIntExclude(int min, int max, int exclude)
	{
		int safeMaxValue = max - min;
		if (exclude >= min && exclude < max)
		{
			safeMaxValue--;
		}
		
		// The array holds min..max-1 without exclude, so min 0, max 4, exclude 2 gives {0, 1, 3};
		// when it ends up empty the method returns 0.
		int[] intArray = new int[safeMaxValue];	

		int counter = 0;
		for(int i = min; i < max; i++)
		{
			if (i != exclude)
			{
				intArray[counter] = i;
				counter++;
			}
		}

		if (safeMaxValue > 0)
		{
			return intArray[Random.Range(0, safeMaxValue)];
		}
		
		return 0;
	}

	public static int[] GetRandomIntExcludeArray(int min, int max, int exclude)
	{
		int safeMaxValue = max - min;
		if (exclude >= min && exclude < max)
		{
			safeMaxValue--;
		}
		
		int[] intArray = new int[safeMaxValue];	
		
		int counter = 0;
		for(int i = min; i < max; i++)
		{
			if (i != exclude)
			{
				intArray[counter] = i;
				counter++;
			}
		}
		
		return intArray;
	}

	public static int RandomIntArray(int[] possibleValues)
	{
		int randomIndex = Random.Range(0, possibleValues.Length);

		return possibleValues[randomIndex];
	}

}
