// The Unity player's part: registers the scenes the scripts load by name, loads Loading, runs
// frames in real time and carries out the typed commands read from standard input.
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main(string[] args)
    {
        Scenes.RegisterAll();
        SceneManager.LoadScene("Loading");
        var commands = new BlockingCollection<string>();
        var reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                commands.Add(line);
            commands.CompleteAdding();
        });
        reader.IsBackground = true;
        reader.Start();
        while (true)
        {
            Commands.RealFrame();
            while (commands.TryTake(out string command))
            {
                if (!Commands.Run(command, Console.Out))
                    return 0;
            }
            if (commands.IsCompleted)
                return 0;
        }
    }
}
