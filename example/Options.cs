/*
 * Turns the command line into an Options object that Program reads to decide which steps of the
 * headless session to take. Parse walks the arguments left to right; each flag either sets a
 * switch or takes the next argument as its value, and a repeated flag overwrites the earlier one.
 * Zero, null and empty defaults mean a step is skipped. Help is the text Program prints for
 * --help, which Program checks before calling Parse, since Parse would reject it as unknown.
 */
using System;

namespace Example
{
    /// <summary>The start's options: only the game's own choices.</summary>
    public class Options
    {
        /// <summary>
        /// Language and Controller are indexes, applied only at first launch according to Help.
        /// </summary>
        public int Language = 0;
        public int Controller = 0;
        /// <summary>
        /// Defaults to index 1, the second entry of Help's difficulty list.
        /// </summary>
        public int Difficulty = 1;
        /// <summary>
        /// Zero leaves the session at the main menu: Program skips PlayNewRun and reports no run
        /// line.
        /// </summary>
        public int Players;
        public bool Infinite;
        public int Level;
        /// <summary>
        /// Zero combined with Finish outside infinite mode is turned into 9 by Program, the last
        /// checkpoint.
        /// </summary>
        public int CheckPoint;
        /// <summary>
        /// Empty unless --ships is given; Parse splits a comma list, so "2,0" becomes {2, 0}.
        /// </summary>
        public int[] Ships = new int[0];
        public bool Verbose = true;
        public bool ShowGameLog;
        public string Tool;
        /// <summary>"tester": every level ends in the test boss (BossDestructionTester) instead of its own.</summary>
        public string Boss;
        /// <summary>
        /// Leaderboard 0 means Program opens no leaderboard; LeaderboardTab only matters when it
        /// does.
        /// </summary>
        public int Leaderboard;
        public int LeaderboardTab;
        /// <summary>
        /// Seconds of game time; Program only flies or fights when the value is above zero.
        /// </summary>
        public float Fly;
        public float Fight;
        /// <summary>Finish the run's level (from its last checkpoint), go on level by level, through the credits to a new loop.</summary>
        public bool Finish;
        /// <summary>
        /// Each name is run in order by Program after the main menu is reached, each reported as
        /// done or failed.
        /// </summary>
        public string[] OptionsJobs = new string[0];

        public static Options Parse(string[] args)
        {
            var o = new Options();
            // The index is also advanced inside Next, so value arguments are never seen as flags.
            for (int i = 0; i < args.Length; i++)
            {
                string a = args[i];
                // Next pre-increments the shared loop index, consuming the value: for "--level 3
                // --log" it reads "3" at i = 1, and the loop resumes at i = 2. A flag with nothing
                // after it throws, naming that flag.
                string Next() => i + 1 < args.Length ? args[++i] : throw new ArgumentException("missing value after " + a);
                switch (a)
                {
                    // int.Parse throws FormatException on non-numeric values; no range is checked
                    // here, so --level 9 passes Parse.
                    case "--language": o.Language = int.Parse(Next()); break;
                    case "--controller": o.Controller = int.Parse(Next()); break;
                    case "--difficulty": o.Difficulty = int.Parse(Next()); break;
                    case "--players": o.Players = int.Parse(Next()); break;
                    case "--infinite": o.Infinite = true; break;
                    case "--level": o.Level = int.Parse(Next()); break;
                    case "--checkpoint": o.CheckPoint = int.Parse(Next()); break;
                    // Every comma piece must be an integer; an empty piece, as in "1,,2", makes
                    // int.Parse throw.
                    case "--ships": o.Ships = Array.ConvertAll(Next().Split(','), int.Parse); break;
                    case "--quiet": o.Verbose = false; break;
                    case "--log": o.ShowGameLog = true; break;
                    case "--boss": o.Boss = Next(); break;
                    case "--tool": o.Tool = Next(); break;
                    case "--leaderboard": o.Leaderboard = int.Parse(Next()); break;
                    case "--leaderboard-tab": o.LeaderboardTab = int.Parse(Next()); break;
                    case "--finish": o.Finish = true; break;
                    // Floats use the invariant culture so "2.5" reads as 2.5 under any system
                    // locale; the int flags use int.Parse's default culture.
                    case "--fight": o.Fight = float.Parse(Next(), System.Globalization.CultureInfo.InvariantCulture); break;
                    case "--fly": o.Fly = float.Parse(Next(), System.Globalization.CultureInfo.InvariantCulture); break;
                    // Pieces are not trimmed; each is passed to RunOptions exactly as written.
                    case "--options": o.OptionsJobs = Next().Split(','); break;
                    // Any unlisted argument, including a stray value, stops parsing with an
                    // exception.
                    default: throw new ArgumentException("unknown option " + a);
                }
            }
            return o;
        }

        public const string Help = @"usage: dotnet run --project example -- [options]
  --language N    first launch: 0 English, 1 French, 2 German, 3 Spanish
  --controller N  first launch: 0 keyboard, 1 mouse, 2 gamepad
  --difficulty N  the difficulty's index (0 Easy, 1 Normal, 2 Hard, 3 Expert, 4 BlackHole): first launch and new run
  --players N     after the main menu, a new run with N players (1-4: each past the first gets a gamepad;
                  past 2 the players menu's secret code is entered first)
  --infinite      the new run in infinite mode (once unlocked) instead of story
  --level N       the new run's level (0-6; story mode)
  --checkpoint N  the new run's starting checkpoint
  --ships A,B     each player's ship index (default 0)
  --fly S         in the level of the new run, fly for S seconds of game time: every player fires, the one
                  with the lowest score flies under each score pickup; switch layer; print each player's
                  score, lives (deaths, shield) and checkpoint
  --finish        the new run starts at the level's last checkpoint (unless --checkpoint), then finishes the
                  level (its boss, or the test boss with --boss tester), prints score, unlocks and the end
                  screen, goes Next level by level; after the last level, the credits to the final menu
                  and its new loop at the next difficulty (in infinite mode, the credits loop on by themselves);
                  each boss fight may take up to 300 s of game time, or S with --fight S
  --options A,B   from the main menu, before any run, use the options menus: audio (volume slider,
                  German), screen (a resolution left to revert, then one confirmed), keys (player 1's shoot
                  to Q, switch to P refused), cheats (god mode, unlock all)
  --boss tester   every level ends in the test boss (all its parts vulnerable) instead of its own
  --fight S       in the level of the new run (after --fly if given), fight its boss for up to S seconds of game
                  time: follow the vulnerable part (a mine near Boss05's heads), switch to its layer, fire, step
                  aside from parts coming down unless in god mode; print the fight (levels 0 to 6 end
                  in Boss00 to Boss06; --checkpoint 9 starts at the boss; past level 0, unlock with --options cheats)
  --log           also print the game's own log
  --tool NAME     from the main menu, open a developer tool's or demo screen's scene and use it
                  (TestLeaderboard2, SoundMixTool, SoundTesterTool, DynamicMusicTest, ScreenShooter,
                  CheckLayerUsage, PerformanceMonitoring, ForceFrameRate, DisplayBuildInfos, UILoadingDemoEnd,
                  UILoadingDemoSteamEnd, StartDemo, PostProcess, UISounds, SecretSong)
                  or, in a level: TradButtons (jump to level 0's end with 2 players, then to the credits),
                  WeaponDamageTester (fire at the damage dummy), LevelCamera (2 players' split views, a 4:3
                  window's following camera, the layer switch's post-process)
  --leaderboard N at the end (back to the main menu), open the leaderboard for N players (1 or 2) and
                  print its page: the player's page, the player's row marked *
  --leaderboard-tab N  the leaderboard's tab: 0-6 a level, 7 infinite mode (default 0)
  --quiet         print only the summary";
    }
}
