// The host's part (stand-in for the engine's player executable): loads the game assembly and plays it.
using System;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.WriteLine("Player: nothing to play yet.");
            return 0;
        }
    }
}
