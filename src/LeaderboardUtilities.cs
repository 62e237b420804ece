using Ankama.Leaderboard.Model;
using UnityEngine;

public class LeaderboardUtilities
{
    /// <summary>
    /// Returns the board name for a mode, index and player count, or null after a warning when the
    /// index or count is out of range. Any mode other than Story is treated as infinite and
    /// ignores the index.
    /// </summary>
    public static string GetLeaderboardName(LeaderboardGameMode leaderboardGameMode, int leaderboardIndex, int playersCount)
    {
        bool isArcadeLeaderboard = leaderboardGameMode == LeaderboardGameMode.Story;

        if (isArcadeLeaderboard)
        {
            // The bound 6 matches the seven entries in leaderboard1P and leaderboard2P; growing
            // those arrays needs this check raised too.
            if (leaderboardIndex < 0 || leaderboardIndex > 6)
            {
                Debug.LogWarning("the index " + leaderboardIndex + " of the leaderboard is not valid");
                return null;
            }

            if (playersCount == 1)
            {
                // When testString is set it is put in front of every board name, so all reads and
                // writes go to a separate set of boards.
                if (testString != null)
                {
                    return testString + leaderboard1P[leaderboardIndex];
                }
                return leaderboard1P[leaderboardIndex];
            }
            else if (playersCount == 2)
            {
                if (testString != null)
                {
                    return testString + leaderboard2P[leaderboardIndex];
                }
                return leaderboard2P[leaderboardIndex];
            }
            else
            {
                Debug.LogWarning("GetLeaderboardName : the player count " + playersCount + " is not valid, it must be 1 or 2");
                return null;
            }
        }
        else
        {
            if (playersCount == 1)
            {
                if (testString != null)
                {
                    return testString + leaderboardIninite1P;
                }
                return leaderboardIninite1P;
            }
            else if (playersCount == 2)
            {
                if (testString != null)
                {
                    return testString + leaderboardIninite2P;
                }
                return leaderboardIninite2P;
            }
            else
            {
                Debug.LogWarning("GetLeaderboardName : the player count is not valid, it must be 1 or 2");
                return null;
            }
        }
    }

    //====================

    private static string[] leaderboard1P = new string[] { "1PLevel00", "1PLevel01", "1PLevel02", "1PLevel03", "1PLevel04", "1PLevel05", "1PLevel06" };
    private static string[] leaderboard2P = new string[] { "2PLevel00", "2PLevel01", "2PLevel02", "2PLevel03", "2PLevel04", "2PLevel05", "2PLevel06" };
    private static string leaderboardIninite1P = "Infinite1P";
    private static string leaderboardIninite2P = "Infinite2P";
    /// <summary>
    /// Null means no prefix. Being public and static, setting it changes the names for every
    /// caller.
    /// </summary>
    public static string testString = null;

    //====================

    public static double GetPackedScore(LeaderboardGameMode leaderboardGameMode, long score, Difficulty difficulty, int levelReached)
    {
        bool isArcadeLeaderboard = leaderboardGameMode == LeaderboardGameMode.Story;

        if (isArcadeLeaderboard)
        {
            return PackScoreAndDifficulty(score, difficulty);
        }
        else
        {
            return PackScoreAndLevelReached(score, levelReached);
        }           
    }

    /// <summary>
    /// Score in the high digits, difficulty in the last two. Example: score 12345 and difficulty 3
    /// give 1234503.
    /// </summary>
    private static double PackScoreAndDifficulty(long score, Difficulty difficulty)
    {
        // score * 100 is worked out in long before the conversion to double, so a score above
        // long.MaxValue / 100 overflows before it is stored. Doubles hold whole numbers exactly
        // only up to 2^53, which bounds the scores that unpack unchanged.
        double finalScore = (score * 100);              //multiply score by 100 to see the score in the first 10 digits (the 2 last digits are the difficulty)
        // This assumes every Difficulty value is between 0 and 99; a larger value would spill into
        // the score digits.
        finalScore = finalScore + (int)difficulty;      //Add difficulty to the last 2 digits of the score
        return finalScore;

    }

    private static double PackScoreAndLevelReached(long score, int levelReached)
    {
        // The level is clamped to 0..99 so it fits the two low digits. Example: level 150 is
        // stored as 99, so score 500 becomes 50099.
        if (levelReached > 99)
        {
            levelReached = 99;
        }                
        else if (levelReached < 0)
        {
            levelReached = 0;
        }

        double finalScore = (score * 100);      //multiply score by 100 to see the score in the first 10 digits (the 2 last digits will be the difficulty value, to match the arcade Score/Difficulty pack content, but I don't need it for infinite mode)
        finalScore = finalScore + levelReached; //Add the level reached to the last 2 digits of the score (which aren't needed in infinite mode) so the level reached can be saved in the leaderboard

        return finalScore;
    }
   
    /// <summary>
    /// A null leader gives an entry with -1 in every number field and a null name, used as a
    /// placeholder row while the rank is loading.
    /// </summary>
    public static LeaderboardPageEntry ConvertLeaderToLeaderboardPageEntry(Leader leader, LeaderboardGameMode leaderboardGameMode)
    {
        LeaderboardPageEntry gamePageEntry = default(LeaderboardPageEntry);

        if (leader != null)
        {
            gamePageEntry.playerName = leader.Uid;
            gamePageEntry.position = leader.Position;

            bool isArcadeLeaderboard = leaderboardGameMode == LeaderboardGameMode.Story;

            if (isArcadeLeaderboard)
            {
                int difficulty;
                gamePageEntry.score = UnpackScoreAndDifficulty(leader.Score, out difficulty);
                gamePageEntry.difficulty = difficulty;
                // -1 marks the field as unused for this mode.
                gamePageEntry.levelReached = -1;
            }
            else
            {
                int levelReached;
                gamePageEntry.score = UnpackScoreAndLevelReached(leader.Score, out levelReached);
                gamePageEntry.levelReached = levelReached;
                // Infinite entries always report difficulty 4, whatever difficulty was played.
                gamePageEntry.difficulty = 4;
            }
        }
        else //the leader is empty, it should be a wait message for the rank
        {
            gamePageEntry.playerName = null;
            gamePageEntry.position = -1;
            gamePageEntry.score = -1;
            gamePageEntry.difficulty = -1;
            gamePageEntry.levelReached = -1;
        }

        return gamePageEntry;
    }

    private static long UnpackScoreAndDifficulty(double score, out int difficulty)
    {
        // Dividing by 100 and flooring drops the two packed digits. Example: 1234503 gives 12345.
        double unpacked = score / 100.0f;            
        unpacked = System.Math.Floor(unpacked);

        // % on a double keeps the last two whole digits. Example: 1234503 % 100 gives 3.
        int difficultyToReturn = (int)(score % 100);

        // A low part that is not a defined Difficulty makes the whole entry read as score 0 with
        // difficulty 0, not a partial value.
        if (System.Enum.IsDefined(typeof(Difficulty), difficultyToReturn))
        {
            difficulty = difficultyToReturn;
        }
        else
        {
            difficulty = 0;
            return 0;
        }
        
        return (long)unpacked;
    }

    private static long UnpackScoreAndLevelReached(double score, out int levelReached)
    {              
        double packedScore = System.Math.Floor(score / 100.0f);

        // No range check here. The packing side already clamped the level to 0..99.
        levelReached = (int)(score % 100);

        return (long)packedScore;
    }
}
