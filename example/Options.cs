using System;

namespace Example
{
    /// <summary>The start's options: only the game's own choices.</summary>
    public class Options
    {
        public int Language = 0;
        public int Controller = 0;
        public int Difficulty = 1;
        public bool Verbose = true;
        public bool ShowGameLog;

        public static Options Parse(string[] args)
        {
            var o = new Options();
            for (int i = 0; i < args.Length; i++)
            {
                string a = args[i];
                string Next() => i + 1 < args.Length ? args[++i] : throw new ArgumentException("missing value after " + a);
                switch (a)
                {
                    case "--language": o.Language = int.Parse(Next()); break;
                    case "--controller": o.Controller = int.Parse(Next()); break;
                    case "--difficulty": o.Difficulty = int.Parse(Next()); break;
                    case "--quiet": o.Verbose = false; break;
                    case "--log": o.ShowGameLog = true; break;
                    default: throw new ArgumentException("unknown option " + a);
                }
            }
            return o;
        }

        public const string Help = @"usage: dotnet run --project example -- [options]
  --language N    first launch: 0 English, 1 French, 2 German, 3 Spanish
  --controller N  first launch: 0 keyboard, 1 mouse, 2 gamepad
  --difficulty N  first launch: the difficulty's index
  --log           also print the game's own log
  --quiet         print only the summary";
    }
}
