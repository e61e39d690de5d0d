using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game as the example host does, on a temporary prefs file; each test ends with no
/// exception thrown by a script.
/// </summary>
public abstract class GameTest : IDisposable
{
    readonly string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");

    protected GameTest() { CultureInfo.CurrentCulture = CultureInfo.InvariantCulture; }

    static readonly Dictionary<FieldInfo, object> initialStatics = typeof(US).Assembly.GetTypes()
        .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
        .Where(f => !f.IsLiteral && !f.IsInitOnly).ToDictionary(f => f, f => f.GetValue(null));

    /// <summary>Starts the program anew, as a restart would; saved progress stays.</summary>
    protected void Start(bool designer = false)
    {
        foreach (var field in initialStatics) field.Key.SetValue(null, field.Value);
        Host.Start(designer, prefs);
    }

    protected List<string> Do(params string[] commands) => commands.SelectMany(Host.Run).ToList();

    protected List<string> Show() => Host.Show();

    /// <summary>The shown text of the object named name, or null when none is shown.</summary>
    protected string Text(string name) => Show().Where(l => l.StartsWith("text ") && l.Contains("/" + name + ": "))
        .Select(l => l.Substring(l.IndexOf(": ") + 2)).FirstOrDefault();

    protected bool Shown(string kind, string pathEnd) => Show().Any(l => l.StartsWith(kind + " ") &&
        (l.EndsWith(pathEnd) || l.Contains(pathEnd + " ") || l.EndsWith(pathEnd + " disabled")));

    protected static List<Enemy> Enemies => Level.ins.listEnemyInGame;

    protected void ToLevelPanel() => Do("click BtnWelcomePlayClick", "wait 1.1");

    /// <summary>From a fresh start: level 1 chosen with the given game type, on the upgrade panel.</summary>
    protected void ToUpgradePanel(string gameType = "Normal")
    {
        ToLevelPanel();
        Do("click BtnClick0", "wait 1.1", "click BtnGameType" + gameType + "Click", "wait 1.1");
    }

    protected void PlayLevel1(string gameType = "Normal")
    {
        ToUpgradePanel(gameType);
        Do("click BtnUpgPlayClick", "wait 1.2", "click CloseScr0");
    }

    protected void Build(string type, float x, float y) =>
        Do($"tap {x} {y}", $"click BtnHvNew{type}Click", "click BtnHvNewConfConfirmClick");

    /// <summary>Runs frames until the condition holds, at most the given seconds.</summary>
    protected bool WaitFor(Func<bool> condition, float seconds)
    {
        for (int i = 0; i < seconds * 60; i++)
        {
            if (condition()) return true;
            Engine.Frame();
        }
        return condition();
    }

    public void Dispose()
    {
        File.Delete(prefs);
        Assert.Empty(Engine.errors);
    }
}
