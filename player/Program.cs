using System;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// `dotnet run --project player`: starts the game and reads typed commands from standard input,
    /// one a line, until quit, the end of input or Application.Quit. What the game logs appears as
    /// it happens; `help` lists the commands. Random is seeded from the clock, as Unity does at each
    /// start, or with the first argument for a repeatable run.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            PlayerHost.Setup(args.Length > 0 ? int.Parse(args[0]) : Environment.TickCount);
            Console.Write(PlayerHost.Started);
            string line;
            while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
            {
                Console.Write(PlayerHost.Execute(line));
            }
        }
    }
}
