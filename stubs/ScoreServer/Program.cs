// Stand-in for the game's score server: `dotnet run --project stubs/ScoreServer -- [port] [file]`
// serves on loopback until Enter is pressed (see ScoreBackend).
using System;

namespace ScoreServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (var backend = new ScoreBackend(args.Length > 0 ? int.Parse(args[0]) : 0, args.Length > 1 ? args[1] : null))
            {
                backend.Start();
                Console.WriteLine("Score server at " + backend.BaseUrl);
                Console.WriteLine("GAME_HOST_MAP=scores.backend.example:8080=127.0.0.1:" + backend.Port);
                Console.ReadLine();
            }
        }
    }
}
