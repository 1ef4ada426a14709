using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs a test body against a fresh copy of the game: the engine, UniRx and the game keep static
/// state (StateManager's states, singletons, settings objects), so every run loads Stubs, Game,
/// Start and this assembly anew in its own load context, with its own data folder, as a new start
/// of the program would.
/// </summary>
public static class GameRun
{
    static readonly string[] Fresh = { "Tests", "Start", "Game", "Stubs", "LitJson", "System.Reactive", "StbImageWriteSharp" };

    sealed class FreshContext : AssemblyLoadContext
    {
        public FreshContext() : base(isCollectible: true) { }

        protected override Assembly Load(AssemblyName name)
        {
            string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
            return Array.IndexOf(Fresh, name.Name) >= 0 && File.Exists(path) ? LoadFromAssemblyPath(path) : null;
        }
    }

    /// <summary>A new, empty data folder.</summary>
    public static string NewDataDir()
    {
        string dir = Path.Combine(Path.GetTempPath(), "snowball-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>
    /// Calls the public static method <paramref name="body"/> of <paramref name="type"/> inside a
    /// fresh load context with GAME_DATA_DIR set to <paramref name="dataDir"/>; returns what it
    /// printed.
    /// </summary>
    public static string Isolated(Type type, string body, string dataDir)
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
        var context = new FreshContext();
        var output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        try
        {
            Type fresh = context.LoadFromAssemblyPath(type.Assembly.Location).GetType(type.FullName, true);
            fresh.GetMethod(body, BindingFlags.Public | BindingFlags.Static).Invoke(null, null);
        }
        catch (TargetInvocationException e)
        {
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
        finally
        {
            Console.SetOut(console);
            context.Unload();
        }
        return output.ToString();
    }
}
