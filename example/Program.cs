using System;
using System.IO;
using UnityEngine;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (Array.IndexOf(args, "--help") >= 0) { Console.WriteLine(Options.Help); return 0; }
            var host = new GameHost(Options.Parse(args));
            host.Boot();
            Console.WriteLine("save folder: " + SavePaths.standardDirectory);
            bool menu = host.BootToMainMenu();
            Console.WriteLine(menu ? "reached the main menu" : host.IsOpen("ConnectionFailMenu") ? "the platform sign-in failed: connection failed menu" : "did not reach the main menu");
            foreach (string f in Directory.GetFiles(Application.persistentDataPath, "*", SearchOption.AllDirectories))
                Console.WriteLine("  " + Path.GetRelativePath(Application.persistentDataPath, f));
            foreach (Exception e in Engine.Exceptions) Console.WriteLine("error: " + e);
            return menu && Engine.Exceptions.Count == 0 ? 0 : 1;
        }
    }
}
