using System;
using System.Reflection;
using UniRx;
using UnityEngine;

/// <summary>
/// Starts the game as the engine would on a phone: builds the scene, runs frames until the title,
/// then reads the player's commands from standard input, one a line, until quit or end of input.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Boot();
        Console.WriteLine(Commands.Help);

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line.Trim());
            if (!Commands.Run(line, Console.Out))
            {
                break;
            }
        }
        Console.WriteLine("bye");
    }

    /// <summary>
    /// Builds the scene, prints every state change, and runs frames until the title has settled.
    /// </summary>
    public static void Boot()
    {
        SceneBuilder.Build();

        // Every state change is printed, as "state: Title".
        foreach (var field in typeof(StateManager).GetFields(BindingFlags.Public | BindingFlags.Static))
        {
            if (field.GetValue(null) is StateManager.State state)
            {
                state.OnStart.Subscribe(_ => Console.WriteLine("state: " + state.Name));
            }
        }

        while (!StateManager.Instance.NowStateIs(StateManager.Title) && Time.time < 5f)
        {
            Engine.Frame();
        }
        // Lets the title settle (its texts, the consent dialog) before the first command.
        Engine.Run(0.5f);
    }
}
