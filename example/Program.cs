/*
 * Starts the game from the command-line options, prints its first state, then runs one command per
 * input line until end of input or a line reading quit. Bad options exit with code 2; an
 * unreadable command prints the usage and the loop goes on.
 */
using System;

internal static class Program
{
    static int Main(string[] args)
    {
        Game game;
        try
        {
            game = Game.Start(args);
        }
        catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
        {
            Console.Error.WriteLine(e.Message + "\n" + Game.Usage);
            return 2;
        }
        Console.Write(game.Show());
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            try
            {
                Console.Write(game.Execute(line));
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
            {
                Console.WriteLine("could not read: " + line + "\n" + Game.Usage);
            }
        }
        return 0;
    }
}
