// The host program: starts the game and reads device commands from standard input.
using System;

public static class Program
{
    public static void Main()
    {
        HostGame.Start();
        string line;
        while (!HostGame.Done && (line = Console.ReadLine()) != null)
        {
            try
            {
                HostGame.Execute(line);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + line.Trim() + ": " + e);
            }
        }
    }
}
