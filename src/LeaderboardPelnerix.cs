/*
 * Plain data structs for leaderboard entries, page requests, page rows and notifications. Only
 * LeaderboardEntry and LeaderboardPage are marked Serializable.
 */
using UnityEngine;
using System;

[Serializable]
public struct LeaderboardEntry
{
    public string playerName;
    public long score;
    public LeaderboardGameMode leaderboardGameMode;
    public int playersCount;
    public Difficulty difficulty;
    public int levelReached;
    public int leaderboardIndex;
}

[Serializable]
public struct LeaderboardPage
{
    public int leaderboardIndex;
    public LeaderboardGameMode leaderboardGameMode;
    public int playersCount;
    public int pageSize;
    public int pageIndex;
}
public struct LeaderboardPageEntry
{
    public string playerName;
    public long position;
    public long score;
    /// <summary>
    /// Difficulty is kept as an int here, unlike the Difficulty enum field in LeaderboardEntry.
    /// </summary>
    public int difficulty;
    public int levelReached;

}
public struct NotificationData
{
    public string text;
}
public enum LeaderboardGameMode {Story, Infinite}
