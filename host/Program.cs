// The start: does the Unity player's part. Starts the stand-in engine, registers the scene builders,
// loads the first scene and reads the typed commands from standard input, one a line.
using System;
using System.IO;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = null, scene = null;
            bool editor = false;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
                else if (args[i] == "--scene" && i + 1 < args.Length) scene = args[++i];
                else if (args[i] == "--editor") editor = true;
                else { Console.Error.WriteLine("usage: Host [--data DIR] [--scene NAME] [--editor]"); return 2; }
            }
            data = data ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Program");
            var game = Game.Start(data, scene, editor);
            Console.WriteLine("scene " + game.SceneName);
            string line;
            while (!game.Quit && (line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0) continue;
                try { game.Run(line, Console.Out); }
                catch (Exception e) { Console.WriteLine("error: " + e.Message); }
            }
            return 0;
        }
    }
}
