// Stand-in for the leaderboard web client (Ankama.Leaderboard.Client/Api/Model) that talks to a
// game's leaderboard server: here the boards live in an in-process store (LeaderboardStore),
// shared by every LeaderboardApi and thread-safe; Configuration.BasePath is never called.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Ankama.Leaderboard.Client;
using Ankama.Leaderboard.Model;

namespace Ankama.Leaderboard
{
    /// <summary>The boards the server would hold: per board, its leaders ordered by score, highest first.</summary>
    public static class LeaderboardStore
    {
        private static readonly object sync = new object();
        private static readonly Dictionary<string, List<Leader>> boards = new Dictionary<string, List<Leader>>();

        /// <summary>Host call: forget every board.</summary>
        public static void Clear()
        {
            lock (sync)
            {
                boards.Clear();
            }
        }

        internal static Leader Find(string board, string uid)
        {
            lock (sync)
            {
                List<Leader> leaders;
                if (boards.TryGetValue(board, out leaders))
                {
                    int index = leaders.FindIndex(l => l.Uid == uid);
                    if (index >= 0)
                    {
                        return Copy(leaders[index], index);
                    }
                }
                return null;
            }
        }

        internal static List<Leader> Range(string board, int start, int count)
        {
            lock (sync)
            {
                List<Leader> page = new List<Leader>();
                List<Leader> leaders;
                if (boards.TryGetValue(board, out leaders))
                {
                    for (int i = start; i < leaders.Count && i < start + count; i++)
                    {
                        page.Add(Copy(leaders[i], i));
                    }
                }
                return page;
            }
        }

        // The new score replaces the old one; an equal score ranks after those who reached it first.
        internal static void Set(string board, string uid, double score)
        {
            lock (sync)
            {
                List<Leader> leaders;
                if (!boards.TryGetValue(board, out leaders))
                {
                    leaders = new List<Leader>();
                    boards[board] = leaders;
                }
                leaders.RemoveAll(l => l.Uid == uid);
                int index = 0;
                while (index < leaders.Count && leaders[index].Score >= score)
                {
                    index++;
                }
                Leader leader = new Leader();
                leader.Uid = uid;
                leader.Score = score;
                leaders.Insert(index, leader);
            }
        }

        private static Leader Copy(Leader leader, int position)
        {
            Leader copy = new Leader();
            copy.Uid = leader.Uid;
            copy.Score = leader.Score;
            copy.Position = position;
            return copy;
        }
    }
}

namespace Ankama.Leaderboard.Client
{
    public class Configuration
    {
        public string BasePath { get; set; }
        public string UserAgent { get; set; }
    }
}

namespace Ankama.Leaderboard.Model
{
    public class Leader
    {
        public string Uid { get; set; }
        /// <summary>0-based rank on the board by score, highest first.</summary>
        public long Position { get; set; }
        public double Score { get; set; }
    }

    public class LeadersRange
    {
        public List<Leader> Leaders { get; set; }
    }

    public class LeaderUpdate
    {
        public double Score { get; set; }
    }
}

namespace Ankama.Leaderboard.Api
{
    public class LeaderboardApi
    {
        public Configuration Configuration { get; set; }

        public LeaderboardApi(Configuration configuration)
        {
            Configuration = configuration ?? new Configuration();
        }

        /// <summary>The leader uid on the board; fails as a not-found answer (404) when it has no score there.</summary>
        public Task<Leader> GetLeaderInfoAsync(string board, string uid)
        {
            if (string.IsNullOrEmpty(board) || string.IsNullOrEmpty(uid))
            {
                return Task.FromException<Leader>(new ArgumentException("Missing required parameter 'board' or 'uid' when calling LeaderboardApi->GetLeaderInfo"));
            }
            Leader leader = LeaderboardStore.Find(board, uid);
            if (leader == null)
            {
                return Task.FromException<Leader>(new Exception("Error calling GetLeaderInfo: 404 Not Found (leader '" + uid + "' on board '" + board + "')"));
            }
            return Task.FromResult(leader);
        }

        /// <summary>Page pageIndex (from 0) of pageSize leaders, ordered by position; past the end the list is empty.</summary>
        public Task<LeadersRange> GetLeadersListAsync(string board, int pageSize, int pageIndex)
        {
            if (string.IsNullOrEmpty(board) || pageSize <= 0 || pageIndex < 0)
            {
                return Task.FromException<LeadersRange>(new ArgumentException("Error calling GetLeadersList: 400 Bad Request (board, pageSize > 0, pageIndex >= 0)"));
            }
            LeadersRange range = new LeadersRange();
            range.Leaders = LeaderboardStore.Range(board, (int)Math.Min((long)pageSize * pageIndex, int.MaxValue), pageSize);
            return Task.FromResult(range);
        }

        public LeaderUpdate MakeLeaderUpdate(string board, string uid, double score)
        {
            LeaderUpdate update = new LeaderUpdate();
            update.Score = score;
            return update;
        }

        /// <summary>Sets the leader's score on the board to the one sent (the board is created if new).</summary>
        public Task UpdateLeaderInfoAsync(string board, string uid, LeaderUpdate leaderUpdate)
        {
            if (string.IsNullOrEmpty(board) || string.IsNullOrEmpty(uid) || leaderUpdate == null)
            {
                return Task.FromException(new ArgumentException("Missing required parameter when calling LeaderboardApi->UpdateLeaderInfo"));
            }
            LeaderboardStore.Set(board, uid, leaderUpdate.Score);
            return Task.CompletedTask;
        }
    }
}
