using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The host: sets the saved-data folder, registers the scenes and prefabs, loads "Boot" and reads
/// commands on standard input, one a line, until "quit", the end of input or Application.Quit.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string data = null;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data" && i + 1 < args.Length)
            {
                data = args[++i];
            }
            else
            {
                Console.WriteLine("Usage: dotnet run --project example [-- --data DIR]");
                return 2;
            }
        }
        // A fresh folder per run unless --data names one, so each try starts clean.
        data = Path.GetFullPath(data ?? Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N")));
        Directory.CreateDirectory(data);
        Host.PersistentDataPath = data;

        Scenes.Register();
        Prefabs.Register();
        Host.LoadLevel("Boot");
        Console.WriteLine("Booting. Saved data in " + data + ". " + Commands.Usage);

        string line;
        while (!Commands.QuitTyped && !Host.QuitRequested && (line = Console.ReadLine()) != null)
        {
            string reply = Commands.Execute(line);
            if (reply != null)
            {
                Console.WriteLine(reply);
            }
        }
        if (Host.QuitRequested)
        {
            Console.WriteLine("The game quit.");
        }
        return 0;
    }
}
