// Stand-in for the music player (musicplayer\musicplayer.exe), another program that can't be had here:
// it only says that it started, and exits.
using System;

namespace musicplayer
{
    class Program
    {
        static void Main(string[] args)
        {
            Console.WriteLine("music player started (stand-in)");
        }
    }
}
