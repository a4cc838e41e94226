/*
 * Runs one of two console demos, picked by the first argument, with positional arguments and
 * defaults after it. "tweak" has the TweakMan singleton find the attributed Settings members,
 * steps PlayerSpeed up and switches Zombies off, and lists every tweakable before and after. "map"
 * loads room templates from a file, prints them, then prints a generated map and whether it is
 * connected. Numbers go through int.Parse, which throws on text that is not a whole number.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Core;
using MapGeneration;
using Tweaker;

namespace Example
{
    /// <summary>
    /// Settings a game would tweak while it runs.
    /// </summary>
    static class Settings
    {
        /// <summary>
        /// Each Increment or Decrement moves the value by a thousandth of this 0 to 10 range, which
        /// is 0.01, and the value is clamped to the range.
        /// </summary>
        [TweakFloat(0.0f, 10.0f)]
        public static float PlayerSpeed = 5.0f;

        [TweakFloat(-1.0f, 1.0f)]
        public static float Gravity = 1.0f;

        [TweakBool]
        public static bool ShowFps = false;

        /// <summary>
        /// Properties are found as well as fields.
        /// </summary>
        [TweakBool]
        public static bool Zombies { get; set; } = true;
    }

    class Program
    {
        static void Main(string[] args)
        {
            if (args.Length > 0 && args[0] == "tweak")
            {
                // With the default 100 steps, PlayerSpeed goes from 5.0 to 6.0.
                Tweak(args.Length > 1 ? int.Parse(args[1]) : 100);
            }
            else if (args.Length > 0 && args[0] == "map")
            {
                // The defaults are rooms.txt, a 60 by 40 map and seed 1.
                Map(args.Length > 1 ? args[1] : "rooms.txt",
                    args.Length > 2 ? int.Parse(args[2]) : 60,
                    args.Length > 3 ? int.Parse(args[3]) : 40,
                    args.Length > 4 ? int.Parse(args[4]) : 1);
            }
            else
            {
                Console.Out.WriteLine("usage: tweak [STEPS] | map [FILE] [WIDTH] [HEIGHT] [SEED]");
            }
        }

        static void Tweak(int steps)
        {
            TweakMan tweakMan = Singleton<TweakMan>.Instance;
            // No game is needed here: the manager only keeps the one it is given.
            tweakMan.Initialize(null, new List<string>());
            tweakMan.Debug_ListAll();

            // Names are the declaring type's name plus the member name, so a suffix match finds
            // the member without spelling out the type. Find returns null when no name matches.
            Tweakable speed = tweakMan.Tweakables.Find(t => t.Name.EndsWith(".PlayerSpeed"));
            Tweakable zombies = tweakMan.Tweakables.Find(t => t.Name.EndsWith(".Zombies"));
            for (int i = 0; i < steps; i++) { tweakMan.Increment(speed); }
            // A decrement on a bool switches it off.
            tweakMan.Decrement(zombies);

            Console.Out.WriteLine();
            Console.Out.WriteLine("After {0} steps up of PlayerSpeed and Zombies switched off:", steps);
            tweakMan.Debug_ListAll();
            Console.Out.WriteLine("PlayerSpeed = {0}, Gravity = {1}, ShowFps = {2}, Zombies = {3}",
                Settings.PlayerSpeed, Settings.Gravity, Settings.ShowFps, Settings.Zombies);
        }

        static void Map(string file, int width, int height, int seed)
        {
            // TitleContainer opens names below the program's folder only, so a file named from
            // elsewhere is opened from its own folder.
            if (File.Exists(file))
            {
                // The base directory is set to the file's folder with a trailing separator, and
                // only the bare file name is passed on. A name that does not exist as given is
                // passed on unchanged.
                AppContext.SetData("APP_CONTEXT_BASE_DIRECTORY", Path.GetDirectoryName(Path.GetFullPath(file)) + Path.DirectorySeparatorChar);
                file = Path.GetFileName(file);
            }

            IMapGenerator generator = new BasicMapGenerator();
            generator.LoadTemplate(file);
            Console.Out.WriteLine(generator.PrintRoomsList());

            string mapString;
            // The result is false when some floor or door tile cannot be reached from the rest;
            // the map string marks those tiles with X.
            bool connected = generator.GenerateMap(width, height, seed, out mapString);
            Console.Out.WriteLine(mapString);
            Console.Out.WriteLine(connected ? "Every floor and door tile is reachable." : "Some tiles are unreachable (marked X).");
        }
    }
}
