using System;
using System.IO;
using UnityEngine;

/// <summary>
/// What a test body does as the player: starts the program's scene and types commands to it.
/// Used inside GameRun.Isolated, so each body has a fresh game.
/// </summary>
public static class Play
{
    /// <summary>Starts the game as the program does, up to the settled title.</summary>
    public static void Boot()
    {
        Program.Boot();
    }

    /// <summary>Runs the commands one by one as the program reads them; returns what they printed.</summary>
    public static string Do(params string[] commands)
    {
        var output = new StringWriter();
        foreach (string command in commands)
        {
            Commands.Run(command, output);
        }
        Console.Write(output.ToString());
        return output.ToString();
    }

    /// <summary>Fails the test on an exception the game threw inside the frame loop.</summary>
    public static void NoExceptions()
    {
        if (Engine.Exceptions.Count > 0)
        {
            throw new Exception("the game threw: " + Engine.Exceptions[0]);
        }
    }
}
