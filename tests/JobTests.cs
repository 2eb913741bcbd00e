// One short test a job of JOBS.md, through the scene the example builds, then the rules the jobs rest on.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests : IDisposable
{
    readonly string folder = Directory.CreateTempSubdirectory("program-").FullName;
    GameStatus status;

    public JobTests()
    {
        Application.persistentDataPath = folder;
    }

    public void Dispose()
    {
        Directory.Delete(folder, true);
    }

    void Load()
    {
        Host.LoadScene(Game.Build);
        Host.Frame();
        status = Object.FindObjectOfType<GameStatus>();
    }

    static string Text(string name) => Game.texts[name].text;

    [Fact]
    public void NewGameStartsEmpty()
    {
        var log = new StringWriter();
        Console.SetError(log);
        Load();
        Assert.Equal("0", Text("currency"));
        Assert.Equal(new[] { "0 > 1", "100" }, new[] { Text("strength"), Text("strength cost") });
        Assert.Equal(new[] { "8s > 7.5s", "100" }, new[] { Text("spawn time"), Text("spawn cost") });
        Assert.Equal(new[] { "10", "100", "1000" }, new[] { Text("shop cost 0"), Text("shop cost 1"), Text("shop cost 2") });
        Assert.False(Game.buttons["next"].interactable || Game.buttons["prev"].interactable);
        Assert.Empty(Object.FindObjectsOfType<Evolver>());
        Assert.Contains("Save file not found", log.ToString());
    }
}
