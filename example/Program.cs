/*
 * Drives one headless session of the game from the command line and turns its outcome into an exit
 * code. It boots the host, plugs the pads and tries to reach the main menu, then runs the
 * requested steps in a fixed order: options jobs, new run, fly, fight, finish, tool, leaderboard.
 * Each checked step's result is kept in a flag where a skipped step counts as success. It ends by
 * listing the files under the persistent data path and every exception the engine recorded.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Checked before Parse, which would throw on --help as an unknown option.
            if (Array.IndexOf(args, "--help") >= 0) { Console.WriteLine(Options.Help); return 0; }
            var host = new GameHost(Options.Parse(args));
            host.Boot();
            host.PlugPads();
            Console.WriteLine("save folder: " + SavePaths.standardDirectory);
            // Three outcomes are told apart below: menu reached, the connection fail menu open
            // after a failed platform sign-in, or neither.
            bool menu = host.BootToMainMenu();
            Console.WriteLine(menu ? "reached the main menu" : host.IsOpen("ConnectionFailMenu") ? "the platform sign-in failed: connection failed menu" : "did not reach the main menu");
            // Lets the menu run four seconds so its music has started before the playing clips are
            // listed.
            if (menu) host.RunSeconds(4f);
            // Reads the music player's audioSources through Get and prints only the clips
            // currently playing.
            if (menu) Console.WriteLine("music: " + string.Join(", ", ((AudioSource[])MainManager.instance.soundManager.dynamicMusicPlayer.Get("audioSources")).Where(a => a.isPlaying).Select(a => a.clip.name)));
            if (menu) Console.WriteLine($"language: {LocalizationManager.instance.GetCurrentLanguageName()}; the 'controls' text reads \"{LocalizationManager.instance.GetLocalizedText("controls", LocalizedTextType.UI)}\"");
            // Starts true and is ANDed with each job, so one failed job fails the session while
            // later jobs still run.
            bool options = true;
            foreach (string job in menu ? host.options.OptionsJobs : new string[0])
            {
                bool done = host.RunOptions(job);
                Console.WriteLine($"options {job}: {(done ? "done" : "failed")}");
                options &= done;
            }
            // Finish with no explicit checkpoint in story mode starts at checkpoint 9, the level
            // selection slider's maximum, which Help describes as the boss.
            if (host.options.Finish && host.options.CheckPoint == 0 && !host.options.Infinite) host.options.CheckPoint = 9;
            // Counts as true when skipped; a session that missed the menu still returns 1 through
            // the final check on menu.
            bool run = !menu || host.options.Players == 0 || host.PlayNewRun();
            if (menu && host.options.Players > 0) Console.WriteLine(run ? "the run started: level scene " + MainManager.GetCurrentSceneName() + " loaded and active" : "the run did not start");
            if (run && host.options.Players > 0 && host.options.Fly > 0) host.FlyLevel(host.options.Fly);
            // After a won fight the level's end plays (its cinematic, then the end-of-level UI).
            if (run && host.options.Players > 0 && host.options.Fight > 0 && host.FightBoss(host.options.Fight)
                && host.RunUntil(() => host.Events.Any(e => e.StartsWith("menu opened: end")), 60f))
                host.Print("end screen: " + host.EndScreen());
            // True when skipped (no run, no --finish, or no players), so only an attempted and
            // failed finish sets it false.
            bool finish = !run || !host.options.Finish || host.options.Players == 0 || host.FinishRun();
            if (run && host.options.Finish && host.options.Players > 0) Console.WriteLine(finish ? $"finished: the new loop plays {MainManager.GetCurrentSceneName()} at {MainManager.instance.difficulty}" : "the run did not finish");
            bool tool = !menu || host.options.Tool == null || host.RunTool(host.options.Tool);
            if (host.options.Tool != null) Console.WriteLine($"tool {host.options.Tool}: {(tool ? "did its job" : "failed")}");
            bool board = !menu || host.options.Leaderboard == 0 || host.OpenLeaderboard(host.options.Leaderboard, host.options.LeaderboardTab);
            if (menu && host.options.Leaderboard > 0) Console.WriteLine(board ? "leaderboard " + string.Join(Environment.NewLine + "  ", host.LeaderboardLines()) : "the leaderboard did not open");
            // Lists every saved file, with its path relative to the data folder and its size, to
            // show what the session wrote.
            foreach (string f in Directory.GetFiles(Application.persistentDataPath, "*", SearchOption.AllDirectories))
                Console.WriteLine($"  {Path.GetRelativePath(Application.persistentDataPath, f)} ({new FileInfo(f).Length} bytes)");
            foreach (Exception e in Engine.Exceptions) Console.WriteLine("error: " + e);
            // Any failed checked step gives exit code 1 before the overall check.
            if (!finish) return 1;
            if (!tool) return 1;
            if (!board) return 1;
            if (!options) return 1;
            // Success needs the menu, a started or skipped run, and no recorded engine exception.
            return menu && run && Engine.Exceptions.Count == 0 ? 0 : 1;
        }
    }
}
