using System;
using System.IO;

/// <summary>
/// The console host: loads the level file given, then reads one command a line.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length != 1)
        {
            Console.WriteLine("Usage: dotnet run --project example -- LEVEL_FILE");
            return 1;
        }
        LevelHost host;
        try
        {
            host = LevelHost.Load(File.ReadAllLines(args[0]));
            host.RunFrames(LevelHost.c_secondsPerCommand);
        }
        catch (Exception e) when (e is FormatException || e is IOException)
        {
            Console.WriteLine(e.Message);
            return 1;
        }
        Console.WriteLine(LevelHost.c_legend);
        Console.WriteLine(LevelHost.c_usage);
        Console.Write(host.Screen());
        string line;
        while ((line = Console.ReadLine()) != null && host.Execute(line, Console.Out))
        {
        }
        return 0;
    }
}
