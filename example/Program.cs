using System;

/// <summary>
/// Plays Unity's part for the scripts in src/: loads the level scene (LEVEL and MODE from the
/// arguments, 1 0 by default), then runs one command from standard input a line.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Level.Load(args.Length > 0 ? int.Parse(args[0]) : 1, args.Length > 1 ? int.Parse(args[1]) : 0);
        for (string line; (line = Console.ReadLine()) != null;)
        {
            Level.Command(line);
        }
    }
}
