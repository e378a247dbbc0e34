// The start: plays the game from scene 0 (or the scene named first on the command line) and reads typed
// commands from standard input until `quit` or the end of input. `--prefs FILE` names the saved-settings file.
using System;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        string scene = null, prefs = "player.prefs";
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--prefs" && i + 1 < args.Length)
                prefs = args[++i];
            else
                scene = args[i];
        }
        Host.Setup(prefs);
        Host.Start(scene);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (!Host.Execute(line) || Application.quitRequested)
                break;
        }
        Host.Quit();
    }
}
