using System;
using UnityEngine;

/// <summary>
/// dotnet run --project example -- SCENE, then one command a line on standard input until its end.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string scene = args.Length > 0 ? args[0] : "";
        EngineHost.NewScene();
        if (!Scenes.build(scene))
        {
            Console.Error.WriteLine("usage: dotnet run --project example -- SCENE  (" + string.Join(", ", Scenes.names) + ")");
            return 1;
        }
        Commands commands = new Commands(Console.Out);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            commands.run(line);
        }
        return 0;
    }
}
