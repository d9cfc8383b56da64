using System;
using UnityEngine;

/// <summary>
/// Starts the game at its menu and runs the commands typed on standard input, one a line. The
/// end of the input quits, as the quit command does. "--clear-save" sets the save data manager's
/// flag that deletes the save data at start; "--seed n" seeds the random numbers (which job is offered).
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        var host = new Host(Array.IndexOf(args, "--clear-save") >= 0);
        int seed = Array.IndexOf(args, "--seed");
        if (seed >= 0 && seed + 1 < args.Length) UnityEngine.Random.InitState(int.Parse(args[seed + 1]));
        Console.WriteLine(host.Execute("show"));
        string line;
        while (!PlayerLoop.HasQuit && (line = Console.ReadLine()) != null)
        {
            string output = host.Execute(line);
            if (output.Length > 0) Console.WriteLine(output);
        }
        if (!PlayerLoop.HasQuit) Application.Quit();
    }
}
