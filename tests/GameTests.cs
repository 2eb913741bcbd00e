// One short test for each thing a player does, through the scene the example builds, then the rules those rest on.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets a fresh instance, so each has its own temp folder, and Dispose removes it. The
/// assembly attribute makes the tests run one at a time because they write shared statics:
/// Application.persistentDataPath, Console.Error and the Host state.
/// </summary>
public class GameTests : IDisposable
{
    /// <summary>
    /// A new uniquely named folder under the system temp directory, made when the instance is
    /// built, before the constructor body runs.
    /// </summary>
    readonly string folder = Directory.CreateTempSubdirectory("program-").FullName;
    GameStatus status;

    public GameTests()
    {
        // Saves go to this temp folder instead of the per-user game folder, so a test never reads
        // a save left by another test or by the real game.
        Application.persistentDataPath = folder;
    }

    public void Dispose()
    {
        // The delete is recursive, so it removes the save and anything else the game wrote there.
        Directory.Delete(folder, true);
    }

    /// <summary>
    /// The tests look for the save under this name, both to seed it in Load and to read what the
    /// game wrote.
    /// </summary>
    string SavePath => Path.Combine(folder, "GameData.rad");

    // A save as the game writes it: highest generation, currency, then one being a generation listed.
    static JObject NewSave(int highest, float currency, params int[] beings)
    {
        // There are eleven slots, for generations 0 to 10. For example, NewSave(1, 0, 0, 0) gives
        // beingsInGen[0] = 2, and a generation above 10 would throw.
        var beingsInGen = new int[11];
        foreach (var gen in beings)
        {
            beingsInGen[gen]++;
        }
        // The properties keep the order written here, and SaveAndLoadKeepEveryField relies on that
        // order when it compares exact text. genCost runs 10, 100, 1000 and so on, tenfold per
        // generation.
        return JObject.FromObject(new
        {
            highestGeneration = highest, currency, statUpCost = 100f, spawnTimeUpgradeCost = 100f, spawnTime = 8f,
            generationSpriteIndex = new int[11], genCost = Enumerable.Range(0, 11).Select(g => MathF.Pow(10, g) * 10), beingsInGen,
            generationStrength = new int[11], generationSpeed = new int[11], generationLuck = new int[11],
        });
    }

    /// <summary>
    /// Any given save is written before the scene is built, so the build reads it. With null, no
    /// file is written and the scene starts from whatever the folder holds.
    /// </summary>
    void Load(JObject save = null)
    {
        if (save != null)
        {
            File.WriteAllText(SavePath, save.ToString());
        }
        Host.LoadScene(Game.Build);
        // One frame runs before anything is read, so the values a test checks right after Load
        // come after that first frame.
        Host.Frame();
        // Calling Load again, as EscapeSavesAndTheNextStartLoads does, replaces this with the
        // status of the new scene.
        status = Object.FindObjectOfType<GameStatus>();
    }

    static string Text(string name) => Game.texts[name].text;
    // Front first, as the mouse picks them: a drag of the first never takes up one lying over it.
    static Evolver[] Beings() => Object.FindObjectsOfType<Evolver>().OrderBy(b => b.transform.position.z).ToArray();
    static BeingDeployment[] Eggs() => Object.FindObjectsOfType<BeingDeployment>();
    static Vector3 At<T>() where T : Component => Object.FindObjectOfType<T>().transform.position;

    /// <summary>
    /// The press and the release land in separate frames at the same point.
    /// </summary>
    static void Click(Component component)
    {
        var at = component.transform.position;
        Host.Mouse(at.x, at.y, true);
        Host.Frame();
        Host.Mouse(at.x, at.y, false);
        Host.Frame();
    }

    // Presses on the component, moves the mouse to where the target is now, and lets go there.
    static void Drag(Component component, Func<Vector2> target)
    {
        // The target is a function, called again at the move and at the release, so it follows a
        // being that walks while it is held.
        var at = component.transform.position;
        Host.Mouse(at.x, at.y, true);
        Host.Frame();
        Host.Mouse(target().x, target().y, true);
        Host.Frame();
        Host.Mouse(target().x, target().y, false);
        Host.Frame();
    }

    // Toggles a screen twice, a frame apart, mid-slide: it must go back and settle.
    static void ToggleTwice(string button)
    {
        // The second press comes one frame later, while the screen is still sliding. After the
        // second press, a second of running must leave the screen back at its resting place.
        Assert.True(Game.Press(button));
        Host.Frame();
        Assert.True(Game.Press(button));
        Host.Run(1);
    }

    static void AssertInPage(Component component, int page)
    {
        // Pages are 6 units apart in x. For example, page 1 accepts x from 3.75 to 8.25, and every
        // page accepts y from -4.5 to 3.
        Assert.InRange(component.transform.position.x, page * 6 - 2.25f, page * 6 + 2.25f);
        Assert.InRange(component.transform.position.y, -4.5f, 3f);
    }

    [Fact]
    public void NewGameStartsEmpty()
    {
        // Debug writes to Console.Error, so capturing it shows the log line about the missing
        // save.
        var log = new StringWriter();
        Console.SetError(log);
        Load();
        Assert.Equal("0", Text("currency"));
        Assert.Equal(new[] { "0 > 1", "100" }, new[] { Text("strength"), Text("strength cost") });
        Assert.Equal(new[] { "8s > 7.5s", "100" }, new[] { Text("spawn time"), Text("spawn cost") });
        Assert.Equal(new[] { "10", "100", "1000" }, new[] { Text("shop cost 0"), Text("shop cost 1"), Text("shop cost 2") });
        // With no save, only one page is open, so neither page button is enabled.
        Assert.False(Game.buttons["next"].interactable || Game.buttons["prev"].interactable);
        Assert.Empty(Beings());
        Assert.Contains("Save file not found", log.ToString());
    }

    [Fact]
    public void EggsAppearEverySpawnTimeUpToSix()
    {
        Load();
        // At 7.9 s the 8 s spawn time has not yet passed. The 0.2 s that follows crosses it.
        Host.Run(7.9f);
        Assert.Empty(Eggs());
        Host.Run(0.2f);
        AssertInPage(Assert.Single(Eggs()), 0);
        // At 64.1 s eight spawn times have passed, but the eggs stop at six.
        Host.Run(56);
        Assert.Equal(6, Eggs().Length);
    }

    [Fact]
    public void HatchingAnEggLeavesABeingAndFreesTheSlot()
    {
        Load();
        // 48.1 s is just past six spawn times, so all six slots are full.
        Host.Run(48.1f);
        var egg = Eggs()[0].transform.position;
        Click(Eggs()[0]);
        var being = Assert.Single(Beings());
        Assert.Equal(0, being.generation);
        Assert.InRange(Vector2.Distance(being.transform.position, egg), 0, 0.75f);
        Assert.Equal(5, Eggs().Length);
        // The hatched egg's slot fills again after one more spawn time.
        Host.Run(8);
        Assert.Equal(6, Eggs().Length);
    }

    [Fact]
    public void BeingsProduceOnTimeAndOnClick()
    {
        Load();
        Host.Run(8.1f);
        Click(Eggs()[0]);
        // The being produces 1 as soon as it hatches, and a CurrencyDrop object shows it.
        Assert.Equal(1, status.GetCurrency());
        Assert.Single(Object.FindObjectsOfType<CurrencyDrop>());
        Host.Run(2.5f);
        Assert.Equal(1, status.GetCurrency());
        Assert.Empty(Object.FindObjectsOfType<CurrencyDrop>());
        Host.Run(2);
        // A second produce comes between 2.5 s and 4.5 s after hatching, consistent with the
        // 0.25/s the info panel shows for generation 0.
        Assert.Equal(2, status.GetCurrency());
        Click(Beings()[0]);
        // A click makes the being produce once more, so the text goes from 2 to 3.
        Assert.Equal("3", Text("currency"));
    }

    [Fact]
    public void BeingsWanderInTheirPageAndWalkBackWhenDraggedOut()
    {
        Load();
        Host.Run(8.1f);
        Click(Eggs()[0]);
        var being = Beings()[0];
        // Six seconds, before the next egg lands where the being may stand.
        for (int i = 0; i < 12; i++)
        {
            Host.Run(0.5f);
            AssertInPage(being, 0);
        }
        // x = 5 lies outside page 0, whose x ends at 2.25.
        Drag(being, () => new Vector2(5, 0));
        Assert.True(being.transform.position.x > 2.25f);
        Host.Run(2);
        AssertInPage(being, 0);
    }

    [Fact]
    public void MergingTwoOfAGenerationMakesOneOfTheNext()
    {
        var save = NewSave(1, 0, 0, 0);
        // Strength 2 and sprite variant 3 are set for generation 1, so the merged being shows
        // both.
        save["generationStrength"][1] = 2;
        save["generationSpriteIndex"][1] = 3;
        Load(save);
        var beings = Beings();
        Drag(beings[0], () => beings[1].transform.position);
        var merged = Assert.Single(Beings());
        Assert.Equal(1, merged.generation);
        Assert.Equal("gen1-3", merged.GetComponent<SpriteRenderer>().sprite.name);
        // This 16 comes from generation 1 with the strength of 2 set above.
        Assert.Equal(16, merged.GetProducePower());
    }

    [Fact]
    public void ANewGenerationIsPickedForAndOpensItsPage()
    {
        // Merging the two generation-3 beings makes generation 4, above the highest, so a pick
        // menu appears.
        Load(NewSave(3, 0, 3, 3));
        var beings = Beings();
        Drag(beings[0], () => beings[1].transform.position);
        Assert.True(Game.Press("pick-strength"));
        Host.Run(1);
        var being = Assert.Single(Beings());
        Assert.Equal(4, being.generation);
        // Stat 0 is the one that pick-strength raised to 1.
        Assert.Equal(1, status.GetGenStat(4, 0));
        Assert.True(Game.texts["panel 4 gen"].gameObject.activeInHierarchy);
        Assert.Equal(new[] { "Gen #4", "4", "1 > 2" }, new[] { Text("panel 4 gen"), Text("panel 4 strength"), Text("strength") });
        // The camera moves to x = 6, the page of generation 4.
        Assert.Equal(6, At<Camera>().x);
        AssertInPage(being, 1);
        // The menu is gone after one pick, so a second pick is refused.
        Assert.False(Game.Press("pick-luck"));
    }

    [Fact]
    public void NextAndPrevMoveTheCameraAPage()
    {
        // With highest generation 4 there are two pages, so next works once.
        Load(NewSave(4, 0, 4));
        Assert.True(Game.Press("next"));
        Host.Run(1);
        Assert.Equal(6, At<Camera>().x);
        Assert.False(Game.buttons["next"].interactable);
        Assert.True(Game.Press("prev"));
        Host.Run(1);
        Assert.Equal(0, At<Camera>().x);
        Assert.False(Game.buttons["prev"].interactable);
    }

    [Fact]
    public void SpawnSpeedUpgradeShortensTheSpawnTime()
    {
        Load(NewSave(0, 1000));
        Assert.True(Game.Press("spawn-speed"));
        // The cost is 100, paid out of 1000. The next cost becomes 1000 and the time drops by 0.5
        // s.
        Assert.Equal(900, status.GetCurrency());
        Assert.Equal(new[] { "7.5s > 7s", "1000" }, new[] { Text("spawn time"), Text("spawn cost") });
    }

    [Fact]
    public void StatUpgradeRaisesTheHighestGeneration()
    {
        Load(NewSave(4, 1000, 4));
        float currency = status.GetCurrency();
        Assert.True(Game.Press("strength"));
        Assert.Equal(currency - 100, status.GetCurrency());
        // Strength goes to generation 4, the highest. Its cost goes from 100 to 10000.
        Assert.Equal(new[] { "1 > 2", "10000", "4" }, new[] { Text("strength"), Text("strength cost"), Text("panel 4 strength") });
        Assert.Equal(4, Beings()[0].GetProducePower());
    }

    [Fact]
    public void ShopSlidesInAndSellsBeingsOfOpenedGenerations()
    {
        Load(NewSave(4, 1000, 4));
        Assert.True(Game.Press("shop"));
        Host.Run(1);
        // The shop rests at y = 0 when open and at y = 10 when hidden.
        Assert.Equal(0, At<SpawnShopUI>().y);
        // With 1000 currency and a cost of 100, generation 1 is still refused, so the refusal is
        // not about cost.
        Assert.False(Game.Press("buy 1"));
        float currency = status.GetCurrency();
        Assert.True(Game.Press("buy 0"));
        // Charged 10; the new being produces 1 at once.
        Assert.Equal(currency - 10 + 1, status.GetCurrency());
        // Each purchase doubles the generation's cost, here from 10 to 20.
        Assert.Equal("20", Text("shop cost 0"));
        Assert.Contains(Beings(), b => b.generation == 0);
        Assert.True(Game.Press("shop"));
        Host.Run(1);
        Assert.Equal(10, At<SpawnShopUI>().y);
        ToggleTwice("shop");
        Assert.Equal(10, At<SpawnShopUI>().y);
    }

    [Fact]
    public void InfoScreenSlidesInWithThePanels()
    {
        Load();
        Assert.True(Game.Press("info"));
        Host.Run(1);
        Assert.Equal(0, At<GenInfoUI>().y);
        Assert.Equal(new[] { "Gen #0", "1", "0.25/s", "10% 1x" }, new[] { "gen", "strength", "speed", "luck" }.Select(s => Text("panel 0 " + s)));
        Assert.True(Game.Press("info"));
        Host.Run(1);
        Assert.Equal(10, At<GenInfoUI>().y);
        ToggleTwice("info");
        Assert.Equal(10, At<GenInfoUI>().y);
    }

    [Fact]
    public void UpgradesScreenSlidesInAtTheCurrentPage()
    {
        Load(NewSave(4, 0, 4));
        // The return values are not checked here. The press on next only moves the camera to page
        // 1 for the upgrades screen to follow.
        Game.Press("next");
        Game.Press("upgrades");
        Host.Run(1);
        Assert.Equal(new Vector2(6, 0), (Vector2)At<UpgradesUI>());
        Game.Press("upgrades");
        Host.Run(1);
        // Unlike the shop and info screens, which hide above at y = 10, this screen hides below at
        // y = -10, under the current page.
        Assert.Equal(new Vector2(6, -10), (Vector2)At<UpgradesUI>());
        ToggleTwice("upgrades");
        Assert.Equal(new Vector2(6, -10), (Vector2)At<UpgradesUI>());
    }

    [Fact]
    public void EscapeSavesAndTheNextStartLoads()
    {
        Load();
        // After 30 s the autosave has written a file and three eggs have landed, at 8, 16 and 24
        // s.
        Host.Run(30);
        Assert.True(File.Exists(SavePath));
        foreach (var egg in Eggs())
        {
            Click(egg);
        }
        var beings = Beings();
        // Two of the three hatched generation-0 beings merge into a new generation 1, which opens
        // the pick menu.
        Drag(beings[0], () => beings[1].transform.position);
        Assert.True(Game.Press("pick-strength"));
        Host.PressKey(KeyCode.Escape);
        Host.Frame();
        Assert.True(Host.quit);
        var saved = JObject.Parse(File.ReadAllText(SavePath));
        Assert.Equal(1, (int)saved["highestGeneration"]);
        Assert.Equal(1, (int)saved["generationStrength"][1]);
        // One generation-0 being is left, plus the merged generation-1 being.
        Assert.Equal(new[] { 1, 1 }, saved["beingsInGen"].Take(2).Select(n => (int)n));
        // No save is passed, so the scene loads the file that Escape wrote.
        Load();
        Assert.Equal(new[] { 0, 1 }, Beings().Select(b => b.generation).Order());
        // The autosave comes again every 30 s.
        Host.Run(30);
        // The file is deleted so that only a later autosave can bring it back.
        File.Delete(SavePath);
        Host.Run(30);
        Assert.True(File.Exists(SavePath));
    }

    [Fact]
    public void MergingTwoOfGenerationTenWins()
    {
        // The log is captured to check that the win writes no error.
        var log = new StringWriter();
        Console.SetError(log);
        Load(NewSave(10, 0, 10, 10));
        Host.Run(1);
        var beings = Beings();
        Drag(beings[0], () => beings[1].transform.position);
        // No file exists at all, since the win quits without saving.
        Assert.False(File.Exists(SavePath));
        Assert.True(Host.quit);
        // The win stops there: no save of a generation 11, no pick menu.
        Assert.DoesNotContain("Error", log.ToString());
        Assert.False(Game.Press("pick-strength"));
    }

    [Fact]
    public void SpriteVariantFollowsTheLeadingStatsAndIsKept()
    {
        Load();
        // Each row gives strength, speed and luck, then the expected variant. One leading stat
        // gives 1, 3 or 5, two equal leading stats give 2, 4 or 6, and none gives 0.
        int[][] cases = { new[] { 3, 0, 0, 1 }, new[] { 0, 3, 0, 3 }, new[] { 0, 0, 3, 5 }, new[] { 2, 2, 0, 2 }, new[] { 0, 2, 2, 4 }, new[] { 2, 0, 2, 6 }, new[] { 0, 0, 0, 0 } };
        for (int gen = 0; gen < cases.Length; gen++)
        {
            for (int stat = 0; stat < 3; stat++)
            {
                status.SetGenStat(gen, stat, cases[gen][stat]);
            }
            Assert.Equal(cases[gen][3], status.getGenSpriteIndex(gen));
        }
        // Generation 0 already has variant 1, so raising its luck to 9 leaves variant 1.
        status.SetGenStat(0, 2, 9);
        Assert.Equal(1, status.getGenSpriteIndex(0));
    }

    [Fact]
    public void PurchasesNeedMoreCurrencyThanTheCost()
    {
        Load();
        // The currency becomes exactly 100, equal to every cost here.
        status.ChangeCurrency(true, 100);
        foreach (var button in new[] { "spawn-speed", "strength", "speed", "luck" })
        {
            // Press returns true because the button takes the press, even though nothing is
            // bought.
            Assert.True(Game.Press(button));
        }
        // BuyBeing is called directly, so the shop need not be open. Generation 1 costs 100.
        Object.FindObjectOfType<SpawnShopUI>().BuyBeing(1);
        Assert.Equal(100, status.GetCurrency());
        Assert.Equal(new[] { "8s > 7.5s", "0 > 1", "0 > 1", "0 > 1", "100" }, new[] { "spawn time", "strength", "speed", "luck", "shop cost 1" }.Select(Text));
        Assert.Empty(Beings());
    }

    [Fact]
    public void NextAndPrevAreEnabledUpToTheOpenedPages()
    {
        // With highest generation 7 there are three pages: 0, 6 and 12 in camera x.
        Load(NewSave(7, 0, 4, 7));
        Assert.True(Game.Press("next"));
        Assert.True(Game.buttons["next"].interactable && Game.buttons["prev"].interactable);
        Assert.True(Game.Press("next"));
        Assert.False(Game.Press("next"));
        Assert.True(Game.Press("prev") && Game.Press("prev"));
        Assert.False(Game.Press("prev"));
    }

    [Fact]
    public void SaveAndLoadKeepEveryField()
    {
        var save = NewSave(10, 12345);
        save["statUpCost"] = 10000f;
        save["spawnTimeUpgradeCost"] = 1000f;
        save["spawnTime"] = 6.5f;
        // Every generation gets different values, so a field that is swapped or dropped changes
        // the text.
        for (int gen = 0; gen <= 10; gen++)
        {
            save["generationSpriteIndex"][gen] = gen % 7;
            save["generationStrength"][gen] = gen;
            save["generationSpeed"][gen] = gen + 1;
            save["generationLuck"][gen] = gen + 2;
        }
        Load(save);
        Host.PressKey(KeyCode.Escape);
        Host.Frame();
        // The compact text of the seeded save must equal what the game writes, so field order and
        // number format must match as well as the values.
        Assert.Equal(save.ToString(Newtonsoft.Json.Formatting.None), File.ReadAllText(SavePath));
    }

    [Fact]
    public void DroppingOnAnotherGenerationOrOnEmptyGroundMergesNothing()
    {
        Load(NewSave(1, 0, 0, 1));
        var young = Beings().First(b => b.generation == 0);
        var old = Beings().First(b => b.generation == 1);
        Drag(young, () => old.transform.position);
        // The point lies on the far side of the old being in both axes. For example, with the old
        // being at (1, 1), the point is (-1.5, -2).
        var ground = new Vector2(old.transform.position.x > 0 ? -1.5f : 1.5f, old.transform.position.y > 0 ? -2 : 2);
        Drag(young, () => ground);
        Assert.Equal(new[] { 0, 1 }, Beings().Select(b => b.generation).Order());
    }
}
