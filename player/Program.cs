// The start: builds the game's scene, boots it to the front end, then reads one action a line from standard input; at the end the player leaves the game (it saves).
using System;

public static class Program
{
    public static void Main(string[] args)
    {
        GameHost host = new GameHost();
        host.Boot();
        Console.WriteLine(host.Screen());
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            string shown = host.Act(line);
            if (shown.Length > 0) { Console.WriteLine(shown); }
        }
        host.Act("leave");
    }
}
