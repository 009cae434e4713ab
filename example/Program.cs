using System;

/// <summary>
/// Starts the game as the engine would and plays the commands read from standard input, one a line.
/// The program ends at the end of input, or when the game quits, after a last show.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        var session = new PlayerSession();
        bool echo = Console.IsInputRedirected;
        string line;
        while (!session.Quit && (line = Console.ReadLine()) != null)
        {
            if (echo && line.Trim().Length > 0 && !line.TrimStart().StartsWith("#")) Console.WriteLine("> " + line.Trim());
            Console.Write(session.Run(line));
        }
        Console.Write(session.Show());
    }
}
