using System;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// `dotnet run --project player`: starts the game and reads typed commands from standard input,
    /// one a line, until quit, the end of input or Application.Quit. What the game logs appears as
    /// it happens; `help` lists the commands.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            PlayerHost.Setup();
            Console.Write(PlayerHost.Started);
            string line;
            while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
            {
                Console.Write(PlayerHost.Execute(line));
            }
        }
    }
}
