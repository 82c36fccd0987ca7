// The start: plays the engine's part. It builds the first scene (the splash, with the persistent
// objects), runs frames at 60 per second of wall clock, and reads commands from standard input.
using System;
using System.IO;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var session = new Session(Console.Out);
            session.Boot();
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                session.Execute(line);
            }
            session.Quit();
            return 0;
        }
    }
}
